/*
 * One skill level-up cost row read from XML: four integers taken from the SkillSeqNo, Level,
 * CapitalType and CapitalAmount attributes.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[XmlTypeAttribute("Property")]
public class SkillLvUpTemplate : ITemplate<string>
{
	  [XmlAttributeAttribute("SkillSeqNo")]
	  public int index
	  {
		    get { return this._index; }
		    set { this._index = value; }
	  }

	  /// <summary>
      /// 技能在整个列表序列号（0为普通技能，1-5为特殊技能，国学技能30-36）
      /// </summary>
      [SerializeField]
      private int _index;

	  [XmlAttributeAttribute("Level")]
	  public int lv
	  {
		    get { return this._lv; }
		    set { this._lv = value; }
	  }

	  /// <summary>
      /// 国学技能等级
      /// </summary>
      [SerializeField]
      private int _lv;

	  [XmlAttributeAttribute("CapitalType")]
	  public int capitalType
	  {
		    get { return this._capitalType; }
		    set { this._capitalType = value; }
	  }

	  /// <summary>
      /// 技能对应的资源Id
      /// </summary>
      [SerializeField]
      private int _capitalType = 0;

	  [XmlAttributeAttribute("CapitalAmount")]
	  public int capitalAmount
	  {
		    get { return this._capitalAmount; }
		    set { this._capitalAmount = value; }
	  }

	  /// <summary>
      /// 消耗
      /// </summary>
      [SerializeField]
      private int _capitalAmount = 0;


        /// <summary>
        /// Joins SkillSeqNo and Level with an underscore, so index 3 at level 12 gives "3_12". Rows
        /// with the same pair share a key, while "1_23" and "12_3" stay distinct because of the
        /// separator.
        /// </summary>
        public string GetKey()
        {
            return this.index + "_" + this.lv;
        }

        public void Init()
        {
           
        }

}
