using Galletro.Client.Core.Util;

namespace Galletro.Client.Core
{
    /// <summary>
    /// One role of the LoginSucceed role list. paraList holds every column as read; the known
    /// columns are copied to the fields (0 index, 1 flags, 2 name, 3 "key,value;..." text, 4 deleted,
    /// 5 delete time, 6 server info).
    /// </summary>
    public class RoleData
    {
        public VarList paraList = new VarList();
        public int RoleIndex;
        public int SysFlags;
        public string Name = string.Empty;
        public string Para = string.Empty;
        public int Deleted;
        public double DeleteTime;
        public string Serverinfo = string.Empty;

        public void SetDeleted(int deleted)
        {
            Deleted = deleted;
        }

        public int getRoleIndex()
        {
            return RoleIndex;
        }
    }
}
