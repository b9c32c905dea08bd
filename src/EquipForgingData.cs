/*
 * Forging recipe table whose GetDateByPos returns, in table order, the recipes for a given slot
 * whose JobLimit text contains the job number.
 */
using System;
using System.Collections.Generic;

public class EquipForgingData : TemplateDict<string, EquipForging>
{
    public EquipForgingData() { }

    public override void Init()
    {
        base.Init();
    }

    public List<EquipForging> GetDateByPos(int job, int posIndex)
    {
        List<EquipForging> tempList = new List<EquipForging>();

        for (int i = 0; i < data.Length; i++)
        {
            if (data[i].PosLimit == posIndex)
            {
                // This is a substring test, so job 1 also matches a JobLimit of 12.
                if (data[i].JobLimit.Contains(job.ToString()))
                {
                    tempList.Add( data[i]);
                }
                
            }
        }

        return tempList;
    }
}
