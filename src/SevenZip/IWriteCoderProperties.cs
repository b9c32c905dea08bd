namespace SevenZip
{
	/// The IWriteCoderProperties interface is used to write coder
	/// properties to an output stream.
	public interface IWriteCoderProperties
	{
		/// <summary>
		/// Output pairs with ISetDecoderProperties, which takes the encoded properties as bytes.
		/// </summary>
		void WriteCoderProperties(System.IO.Stream outStream);
	}
}
