/*
 * A settings store that reads a value by key or inserts or replaces one.
 */
namespace RPQ.Repository.Interfaces;

public interface IConfigRepository
{
    string? Obtener(string clave);
    void Guardar(string clave, string valor);
}
