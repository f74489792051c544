using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RPQ.App.Forms;
using RPQ.Repository;
using RPQ.Services;
using RPQ.Services.Interfaces;

namespace RPQ.App;

internal static class Program
{
    [STAThread]
    static void Main()
    {
        ApplicationConfiguration.Initialize();

        using var provider = CompositionRoot.Build();
        // A single scope lives for the whole run, so every form and service resolved from it
        // shares one database context.
        using var scope = provider.CreateScope();
        var inicio = scope.ServiceProvider;

        // Preparar la base y el nomenclador ANTES de mostrar la bienvenida,
        // así no se deja a la vista un formulario vacío.
        inicio.GetRequiredService<RpqDbContext>().Database.Migrate();
        // Runs after Migrate so the catalogue's tables already exist.
        inicio.GetRequiredService<INomencladorService>().ImportarSiEsNecesario();

        using (var bienvenida = new FormBienvenida())
            bienvenida.ShowDialog();

        // El residente actual identifica los datos: si todavía no se eligió uno, se pide acá.
        // No se ingresa sin residente, así que cada práctica nace asociada a él.
        var session = inicio.GetRequiredService<SesionActual>();
        // Loops until a resident is chosen or the user agrees to quit. Each pass resolves a new
        // selector because the previous one was disposed.
        while (session.Residente == null)
        {
            using var selector = inicio.GetRequiredService<FormSeleccionResidente>();
            // OK alone is not enough; the selector must also return a resident.
            if (selector.ShowDialog() == DialogResult.OK && selector.ResidenteElegido != null)
            {
                session.Residente = selector.ResidenteElegido;
                break;
            }
            if (MessageBox.Show(
                    "Necesitás elegir o crear un residente para usar la aplicación.\n¿Querés salir?",
                    "Residente requerido", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                return;
        }

        // Only reached with a resident set, so the main form can read it from the session.
        Application.Run(inicio.GetRequiredService<FormPrincipal>());
    }
}
