/*
 * Mutable holder of two integers and a string, which the constructor sets to zeros and empty text.
 */
using System;

namespace Galletro.Client.Core {
	public class MenuData {
		public int nType;
		public int nMark;
		public string info;

		public MenuData() {
			nType = 0;
			nMark = 0;
			info = String.Empty;
		}
	}
}
