/*
 * One string-keyed row of three XML attributes, ID, A and B, each starting as an empty string
 * rather than null, so a missing attribute reads as "". The ID attribute is exposed as Id, and
 * strA and strB hold A and B. GetKey returns Id, and Init changes nothing.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlTypeAttribute("Property")]
public class SkillDescPack : ITemplate<string>
{
	  /// <summary>
      /// ID
      /// </summary>
      [SerializeField]
      private string _ID = string.Empty;

	  [XmlAttributeAttribute("ID")]
	  public string Id
	  {
		    get { return this._ID; }
		    set { this._ID = value; }
	  }


      /// <summary>
      /// A
      /// </summary>
      [SerializeField]
      private string _strA = string.Empty;

      [XmlAttributeAttribute("A")]
      public string strA
      {
          get { return this._strA; }
          set { this._strA = value; }
      }

      /// <summary>
      /// B
      /// </summary>
      [SerializeField]
      private string _strB = string.Empty;

      [XmlAttributeAttribute("B")]
      public string strB
      {
          get { return this._strB; }
          set { this._strB = value; }
      }


        public string GetKey()
        {
            return this.Id;
        }

        public void Init()
        {
           
        }

}
