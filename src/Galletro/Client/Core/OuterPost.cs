/*
 * Holds a position and orientation read from a LoadArchive, with instances drawn from one static
 * pool.
 */
namespace Galletro.Client.Core
{
	using Galletro.Client;
	using Galletro.Client.Core.Util;

	public class OuterPost
	{
		public float x;
		public float y;
		public float z;
		public float orient;

		public OuterPost()
		{
			x = 0.0f;
			y = 0.0f;
			z = 0.0f;
			orient = 0.0f;
		}

		private static TPool<OuterPost> ms_pools = new TPool<OuterPost>(new TPoolFactory<OuterPost>(), 256, 0);

		public static OuterPost Create()
        {
			return ms_pools.Create();
        }

		public static void Destory(OuterPost dest)
        {
			ms_pools.Destory(dest);
        }

		/// <summary>
		/// Reads x, y, z and orient as floats in that order and returns false at the first failed
		/// read, leaving the remaining fields unchanged.
		/// </summary>
		public bool initOuterPost(ref LoadArchive loadAr)
		{
			if (!loadAr.ReadFloat(ref x))
			{
				return false;
			}
			if (!loadAr.ReadFloat(ref y))
			{
				return false;
			}
			if (!loadAr.ReadFloat(ref z))
			{
				return false;
			}
			if (!loadAr.ReadFloat(ref orient))
			{
				return false;
			}

			return true;
		}
	}
}
