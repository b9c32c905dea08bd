/*
 * Generic list whose XML root element is named Object when it is serialized on its own.
 */
using System.Xml.Serialization;
using System;
using System.Collections.Generic;

[System.Serializable]
[XmlRootAttribute("Object")]
public class MyList<T> : List<T>
{

}
