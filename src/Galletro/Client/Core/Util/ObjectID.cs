namespace Galletro.Client.Core.Util
{
    using System;

    /// <summary>
    /// Server object id: two 32-bit halves, 8 bytes on the wire (ident then serial). Its text form
    /// is "ident-serial", which is also the key scene objects are stored under.
    /// </summary>
    public struct ObjectID : IEquatable<ObjectID>
    {
        public uint M_nIdent;
        public uint M_nSerial;

        public static readonly ObjectID zero = new ObjectID(0, 0);

        public ObjectID(uint ident, uint serial)
        {
            M_nIdent = ident;
            M_nSerial = serial;
        }

        public bool IsNull()
        {
            return M_nIdent == 0 && M_nSerial == 0;
        }

        /// <summary>
        /// Parses the "ident-serial" form written by ToString; anything else gives zero.
        /// </summary>
        public static ObjectID FromString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return zero;
            int sep = text.IndexOf('-');
            uint ident, serial;
            if (sep <= 0 || !uint.TryParse(text.Substring(0, sep), out ident)
                || !uint.TryParse(text.Substring(sep + 1), out serial))
                return zero;
            return new ObjectID(ident, serial);
        }

        public override string ToString()
        {
            return M_nIdent + "-" + M_nSerial;
        }

        public bool Equals(ObjectID other)
        {
            return M_nIdent == other.M_nIdent && M_nSerial == other.M_nSerial;
        }

        public override bool Equals(object obj)
        {
            return obj is ObjectID && Equals((ObjectID)obj);
        }

        public override int GetHashCode()
        {
            return (int)(M_nIdent * 397 ^ M_nSerial);
        }

        public static bool operator ==(ObjectID a, ObjectID b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(ObjectID a, ObjectID b)
        {
            return !a.Equals(b);
        }
    }
}
