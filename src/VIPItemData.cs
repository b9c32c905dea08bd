/*
 * Template dictionary of TplVipItem records keyed by their int ID.
 */
using System.Xml.Serialization;
using UnityEngine;

public class VIPItemData : TemplateDict<int, TplVipItem>
{
    public VIPItemData(){}
}
