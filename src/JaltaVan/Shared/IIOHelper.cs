/*
 * Declares a single check for whether a file path exists.
 */
using System;





namespace JaltaVan.Shared
{
	public interface IIOHelper
	{
		bool FileExists(String file);
	}
}
