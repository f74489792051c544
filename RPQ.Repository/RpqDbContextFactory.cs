/*
 * Lets EF Core design-time tools such as migrations create the context, pointing it at the SQLite
 * file whose path RutasApp computes; args are ignored.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace RPQ.Repository;

public class RpqDbContextFactory : IDesignTimeDbContextFactory<RpqDbContext>
{
    public RpqDbContext CreateDbContext(string[] args)
    {
        var options = new DbContextOptionsBuilder<RpqDbContext>()
            .UseSqlite(RutasApp.CadenaConexion)
            .Options;
        return new RpqDbContext(options);
    }
}
