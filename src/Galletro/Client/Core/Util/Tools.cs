/*
 * Static helpers that hash names into object IDs and compare floating-point values within a fixed
 * tolerance.
 */
namespace Galletro.Client.Core.Util
{
    public class Tools
    {
        private const float FLT_EPSILON = 1.192092896e-07F;
        private const double DBL_EPSILON = 2.2204460492503131e-16; /* smallest such that 1.0+DBL_EPSILON != 1.0 */

        public static ObjectID genObjectId(string name)
        {
            if (name == null || name.Length == 0)
                return ObjectID.zero;

            uint a1 = Tools.GetHashValueCase(name);
            // The same hash fills both parts of the ID.
            ObjectID id = new ObjectID(a1, a1);
            return id;
        }

        public static uint GetHashValueCase(string name)
        {
            if (name == null || name.Length == 0)
                return 0;

            uint value = 0;
            for (int i = 0; i < name.Length; i++)
            {
                // Each step multiplies by 5 and adds the character code. For "ab" this gives 97,
                // then 97*5+98 = 583.
                value = value * 5 + name[i];
            }
            return value;
        }

        public static bool FloatEqual(float v1, float v2)
        {
            // The tolerance is absolute. The result is true only when v1 lies strictly between v2
            // - FLT_EPSILON and v2 + FLT_EPSILON.
            return v1 < v2 + FLT_EPSILON && v1 > v2 - FLT_EPSILON;
        }

        public static bool DoubleEqual(double v1, double v2)
        {
            return v1 < v2 + DBL_EPSILON && v1 > v2 - DBL_EPSILON;
        }
    }
}
