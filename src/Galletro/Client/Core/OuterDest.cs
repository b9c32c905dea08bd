/*
 * Holds a movement destination (position, orientation, move, rotate and jump speeds, gravity and
 * mode) read from a LoadArchive, with instances drawn from one static pool.
 */
namespace Galletro.Client.Core
{
	using Galletro.Client;
	using Galletro.Client.Core.Util;

	public class OuterDest
	{
		public float x;
		public float y;
		public float z;
		public float orient;

		public float MoveSpeed;
		public float RotateSpeed;
		public float JumpSpeed;
		public float Gravity;

		public int Mode;

		public OuterDest()
		{
			x = 9999.0f;
			y = 9999.0f;
			z = 9999.0f;
			orient = 0.0f;

			MoveSpeed = 8.0f;
			RotateSpeed = 100.0f;
			JumpSpeed = 100.0f;
			Gravity = 0.0f;

			Mode = 1;
		}

        private static TPool<OuterDest> ms_pools = new TPool<OuterDest>(new TPoolFactory<OuterDest>(), 256, 0);

		public static OuterDest Create()
        {
			return ms_pools.Create();
        }

		public static void Destory(OuterDest dest)
        {
			ms_pools.Destory(dest);
        }

		/// <summary>
		/// Reads eight floats in field order x, y, z, orient, MoveSpeed, RotateSpeed, JumpSpeed,
		/// Gravity, then Mode as an Int32. It returns false at the first failed read, so fields
		/// already read stay updated and later ones keep their old values.
		/// </summary>
		public bool initOuterDest(ref LoadArchive loadAr)
        {
			if(!loadAr.ReadFloat(ref x))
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

			if (!loadAr.ReadFloat(ref MoveSpeed))
			{
				return false;
			}

			if (!loadAr.ReadFloat(ref RotateSpeed))
			{
				return false;
			}

			if (!loadAr.ReadFloat(ref JumpSpeed))
			{
				return false;
			}

			if (!loadAr.ReadFloat(ref Gravity))
			{
				return false;
			}

			if (!loadAr.ReadInt32(ref Mode))
			{
				return false;
			}

			return true;
		}
	}
}
