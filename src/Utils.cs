/*
 * Gathers helper routines: a character-shift transform that turns stored resource strings into
 * usable values, a key builder that XORs each character with its position, the native ODBC library
 * name, and reflection readers for non-public members. GetResource depends on Caesar with a shift
 * taken from the ResourceMode value.
 */
using System;
using System.Data.Odbc;

namespace OdbcWrapper
{
    public static class Utils
    {
        public const string OdbcLibraryFileName = "odbc32.dll";

        /// <summary>
        /// Adds shift to each UTF-16 code and wraps by char.MaxValue when out of range, e.g. code
        /// 10 with shift -64 gives -54, then -54 + 65535 = 65481.
        /// </summary>
        public static string Caesar(this string source, short shift)
        {
            var max = Convert.ToInt32(char.MaxValue);
            var min = Convert.ToInt32(char.MinValue);

            var letras = source.ToCharArray();
            for (var i = 0; i < letras.Length; i++)
            {
                var nuevaPosicion = Convert.ToInt32(letras[i]) + shift;
                if (nuevaPosicion > max)
                {
                    nuevaPosicion -= max;
                }
                else if (nuevaPosicion < min)
                {
                    nuevaPosicion += max;
                }    
                letras[i] = Convert.ToChar(nuevaPosicion);
            }

            return new string(letras);
        }

        public static string GetResource(ResourceMode mode)
        {
            if (mode == ResourceMode.Mode64)
            {
                // Mode64 gives shift -64 and Mode86 gives -86, since each enum value is negated.
                return AuxResources.R64.Caesar(Convert.ToInt16((int)mode * -1));
            }
            else
            {
                return AuxResources.R86.Caesar(Convert.ToInt16((int)mode * -1));
            }
        }

        public static string GetDriverUnlockKey()
        {
            string originalKey = "DRIVER_UNLOCK_KEY_PLACEHOLDER";

            char[] charOriginalKey = originalKey.ToCharArray();

            char[] newKey = (char[])charOriginalKey.Clone();
            for (int i = 0; i < charOriginalKey.Length; i++)
            {
                // Positions 0 to 19 use their own index as the XOR mask, later ones the index
                // minus 20, so 'A' (65) at position 3 becomes 65 ^ 3 = 66, 'B'.
                var index = i < 20 ? i : i - 20;
                newKey[i] = (char)(charOriginalKey[i] ^ (i < 20 ? index : index));
            }

            return new string(newKey);
        }

        public static string GetOdbcLibraryFileName()
        {
            return OdbcLibraryFileName;
        }

        /// <summary>
        /// Looks up public or non-public instance members; a missing member yields null, returned
        /// as is for reference types.
        /// </summary>
        public static T GetInternalProperty<T>(object obj, string propertyName)
        {
            return (T)obj.GetType().GetProperty(propertyName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(obj, null);
        }

        public static T GetInternalField<T>(object obj, string fieldName)
        {
            return (T)obj.GetType().GetField(fieldName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(obj);
        }
    }
}
