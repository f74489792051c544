/*
 * Loads the logo embedded in this assembly as a byte array: the first manifest resource whose name
 * contains "logo_torlelin", ignoring case, is copied into memory, and null is returned when no
 * name matches.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace RPQ.Export
{
    /// <summary>Carga el logo embebido (byte[]) para insertar en encabezados.</summary>
    public static class LogoTorlelin
    {
        public static byte[]? Bytes()
        {
            var asm = typeof(LogoTorlelin).Assembly;
            var recurso = asm.GetManifestResourceNames().FirstOrDefault(n => n.IndexOf("logo_torlelin", StringComparison.OrdinalIgnoreCase) >= 0);
            if (recurso == null) return null;
            using var s = asm.GetManifestResourceStream(recurso)!;
            using var ms = new MemoryStream();
            s.CopyTo(ms);
            return ms.ToArray();
        }
    }
}
