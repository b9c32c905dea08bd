namespace SevenZip
{
	/// The ISetDecoderProperties interface is used to set internal properties to
	/// a decoder.
	public interface ISetDecoderProperties
	{
		/// This function is used to set internal properties to
		/// the decoding algorithm
		/// The encoded properties.
		void SetDecoderProperties(byte[] properties);
	};
}
