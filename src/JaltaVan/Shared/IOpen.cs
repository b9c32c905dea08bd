/*
 * Declares a single call that opens the folder holding a given file.
 */
namespace JaltaVan.Shared
{
	public interface IOpen
	{
		void OpenFolderToDisplayFile(string filePath);
	}
}
