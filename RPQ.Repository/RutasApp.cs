/*
 * Computes where the app's data lives: an RPQ folder under the user's local application data
 * directory, holding the database file.
 */
using System;
using System.IO;

namespace RPQ.Repository;

/// <summary>Rutas de datos de la app (perfil LocalApplicationData, sin UI).</summary>
public static class RutasApp
{
    public const string NombreCarpeta = "RPQ";
    public const string NombreBaseDatos = "registro.db";

    public static string CarpetaDatos
    {
        get
        {
            var carpeta = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                NombreCarpeta);
            // CreateDirectory does nothing if the folder already exists, so every read is safe to
            // repeat and returns an existing folder.
            Directory.CreateDirectory(carpeta);
            return carpeta;
        }
    }

    public static string RutaBaseDatos => Path.Combine(CarpetaDatos, NombreBaseDatos);

    public static string CadenaConexion => $"Data Source={RutaBaseDatos}";
}
