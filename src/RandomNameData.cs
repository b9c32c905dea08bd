/*
 * Builds a random name from word pools held in the first five RandomNameTpl records, drawing again
 * until the result differs from a given name.
 */
using System;
using UnityEngine;


public class RandomNameData : TemplateDict<int, RandomNameTpl>
{
    public override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// Pool 0 gives the first part. When iSex is 1, pools 1 and 3 are used; any other value uses
    /// pools 2 and 4. The result is the first part, an optional middle part, then the second part,
    /// and strName is only compared against.
    /// </summary>
    public string RandomNameU(int iSex, string strName)
    {
        // Positions in this array are the pools, so GetAll must return at least five records in
        // this order.
        RandomNameTpl[] tpls = this.GetAll();

        String RandName = string.Empty;

        do
        {
            //202112-random姓氏结合
            RandomNameTpl tpl = tpls[0];
            int iIndex = UnityEngine.Random.Range(0, tpl.strNames.Length);
            RandName = tpl.strNames[iIndex];

            if (iSex == 1)
            {
                tpl = tpls[1];
            }
            else
            {
                tpl = tpls[2];
            }

            iIndex = UnityEngine.Random.Range(0, tpl.strNames.Length);
            string secondName = tpl.strNames[iIndex];

            // Range with int bounds excludes the upper bound, so iRand2 runs from 0 to 100, and a
            // middle part is added for 99 of the 101 values (2 to 100).
            int iRand2 = UnityEngine.Random.Range(0, 101);
            if (iRand2 > 1)
            {
                if (iSex == 1)
                {
                    tpl = tpls[3];
                }
                else
                {
                    tpl = tpls[4];
                }

                iIndex = UnityEngine.Random.Range(0, tpl.strNames.Length);
                RandName += tpl.strNames[iIndex];
            }

            RandName += secondName;
        } while (RandName == strName);

        return RandName;
    }
}
