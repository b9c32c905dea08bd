/*
 * Stores text entries keyed by string, each a TxtTemplate keyed by its Key.
 */
using Meta;
using UnityEngine;
public class AnswerStringData : TemplateDict<string, TxtTemplate>
    {
		
		///<summary>
		///AnswerStringData 构造函数
		///</summary>
		public AnswerStringData()
        {
				
        }

		

	}
