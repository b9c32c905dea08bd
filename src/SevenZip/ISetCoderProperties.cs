namespace SevenZip
{
	/// The ISetCoderProperties interface is used to provide properties
	/// to the algorithm.
	public interface ISetCoderProperties
	{
		/// <summary>
		/// propIDs and properties are parallel arrays: properties[i] belongs to propIDs[i].
		/// </summary>
		void SetCoderProperties(CoderPropID[] propIDs,
								object[] properties);
	};
}
