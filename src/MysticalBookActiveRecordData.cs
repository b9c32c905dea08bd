/*
 * Mirrors a record table of mystical book activation rows into the inherited datas dictionary,
 * keyed by the integer in column 0, and answers red-point queries from it. GetActiveState compares
 * the level held in the role's mysticalBookRecordData with the level stored here for the same id.
 * IsHaveActive and IsBookRedPoint fold those states over levels 1 to 5 and ids 1 to 5.
 */
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
public class MysticalBookActiveRecordData : RecordData<int, MysticalBookActiveRecordItem>
    {
        public MysticalBookActiveRecordData()
        {

        }

        public override int GetCols()
        {
            return MysticalBookActiveRecordItem.GetFieldCount();
        }

        public override int GetKey(Galletro.Client.Core.GameTable table, int nRow)
        {
            int id = 0;
            table.GetInt(nRow, 0, ref id);
            return id;
        }

        public override void OnRecordNewRow(CGameObject obj, Galletro.Client.Core.GameTable table, int nRow)
        {
            base.OnRecordNewRow(obj, table, nRow);
        }

        public override void OnRecordRemovRow(CGameObject obj, Galletro.Client.Core.GameTable table, int nRow)
        {
            base.OnRecordRemovRow(obj, table, nRow);
        }

        public override bool LoadRowData(ref MysticalBookActiveRecordItem item, Galletro.Client.Core.GameTable table, int nRow)
        {
            // The ref item is replaced and attached before any check, so the caller gets a fresh
            // item even when false is returned for a missing row or one with fewer columns than
            // GetCols.
            item = new MysticalBookActiveRecordItem();
            VarList Row = table.GetRow(nRow);
            item.Values.Attach(Row);
            if ((Row == null) || (Row.GetCount() < GetCols()))
            {
                return false;
            }
            return true;
        }


        public int CanActiveMaxLevel(int id)
        {
            MysticalBookActiveRecordItem item;
            if (this.datas.TryGetValue(id, out item))
            {
                return item.level;
            }
            return 0;
        }

        /// <summary>
        /// The bitwise OR does not short-circuit, so all five ids are checked even after one
        /// reports an active level.
        /// </summary>
        public bool IsBookRedPoint()
        {
            bool anyActive = false;
            for (int i = 1; i <= 5; i++)
            {
                anyActive |= this.IsHaveActive(i);
            }
            return anyActive;

        }

        /// <summary>
        /// True as soon as any level 1 to 5 has state 1; levels already reached (state 2) do not
        /// count.
        /// </summary>
        public bool IsHaveActive(int id)
        {
            bool hasActive = false;
            for (int i = 1; i <= 5; i++)
            {
                if (this.GetActiveState(id, i) == 1)
                {
                    hasActive = true;
                    break;
                }
            }
            return hasActive;
        }

        /// <summary>
        /// Returns 2 when the role's book level already reaches the level, 1 when this record's
        /// level for the id reaches it, else 0. Example: book level 3 gives 2 for level 2; for
        /// level 4 it gives 1 if the stored level is 5 and 0 if it is 3 or the id is absent.
        /// </summary>
        public int GetActiveState(int id, int level)
        {
            int activeLevel = ObjectManager.mRole.mysticalBookRecordData.GetMysticalBookLevel(id);
            if (activeLevel >= level)
            {
                return 2;
            }
            else
            {
                MysticalBookActiveRecordItem item;
              
                if (this.datas.TryGetValue(id, out item) && (item.level >=level))
                {
                    return 1;
                }

                return 0;
            }
        }
    }
