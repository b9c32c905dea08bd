using System;

namespace SevenZip
{
	/// The ICodeProgress interface indicates that the codec 
	/// supports progress reporting
	public interface ICodeProgress
	{
		/// Callback progress function
		/// input size. -1 if unknown.
		/// output size. -1 if unknown.
		void SetProgress(Int64 inSize, Int64 outSize);
	};
}
