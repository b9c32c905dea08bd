/*
 * Value type holding a name, an integer type and an unsigned count. Because it is a struct,
 * reading zero gives a copy with an empty name and zero numbers.
 */
namespace Galletro.Client.Core {
	public struct PropData {
		public string strName;
		public int nType;
		public uint nCount;

		public static PropData zero = new PropData(string.Empty, 0, 0);

		public PropData(string sName, int iType, uint iCount) {
			this.strName = sName;
			this.nType = iType;
			this.nCount = iCount;
		}
	}
}
