using System.ComponentModel;

namespace RPQ.Domain;

public static class EnumExtensions
{
    /// <summary>Texto para mostrar: el [Description] del valor, o su nombre si no tiene.</summary>
    public static string Descripcion(this Enum valor)
    {
        var campo = valor.GetType().GetField(valor.ToString());
        var atributo = campo?.GetCustomAttributes(typeof(DescriptionAttribute), false)
            .OfType<DescriptionAttribute>().FirstOrDefault();
        return atributo?.Description ?? valor.ToString();
    }
}
