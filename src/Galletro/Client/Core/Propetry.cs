/*
 * Holds a property name with an integer type code, both fixed at construction and read back
 * through the two getters.
 */
namespace Galletro.Client.Core
{
    public class Propetry
    {
        private string prop_name;
        private int prop_type; 

        public Propetry(string name,int type)
        {
            this.prop_name=name;
            this.prop_type=type;
        }

        public string getPropName()
        {
            return prop_name;
        }

        public int getPropType()
        {
            return prop_type;
        }
    }
}
