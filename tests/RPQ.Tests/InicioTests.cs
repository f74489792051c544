using RPQ.Repository;
using RPQ.Repository.Interfaces;
using RPQ.Services.Interfaces;
using Xunit;

namespace RPQ.Tests;

public class InicioTests
{
    [Fact]
    public void ElInicioMigraLaBaseEImportaElNomencladorUnaSolaVez()
    {
        using var programa = new Programa();

        Assert.StartsWith(programa.Carpeta, RutasApp.RutaBaseDatos);
        Assert.True(File.Exists(RutasApp.RutaBaseDatos));
        var nomenclador = programa.Get<INomencladorService>();
        Assert.True(programa.Importados > 0);
        Assert.Equal(programa.Importados, nomenclador.ObtenerTodos().Count);
        Assert.NotNull(programa.Get<IConfigRepository>().Obtener("NomencladorImportado"));

        Assert.Equal(0, nomenclador.ImportarSiEsNecesario());
        Assert.Equal(programa.Importados, nomenclador.ObtenerTodos().Count);
    }
}
