/*
 * Defines the EF Core model for the app's five entity sets, each mapped to its own table with its
 * key, length limits and required columns. Deleting a resident cascades to its institutions and
 * its practices. A practice's surgery code and institution use Restrict, so a catalog item or
 * institution still referenced by a practice cannot be deleted. Two practice fields are stored as
 * text instead of their underlying value.
 */
using Microsoft.EntityFrameworkCore;
using RPQ.Domain.Entities;

namespace RPQ.Repository;

/// <summary>Contexto EF Core de la app.</summary>
public class RpqDbContext : DbContext
{
    public RpqDbContext(DbContextOptions<RpqDbContext> options) : base(options) { }

    /// <summary>
    /// Each access calls Set&lt;T&gt;(), so the constructor does not need to assign these sets.
    /// </summary>
    public DbSet<NomencladorItem> NomencladorItems => Set<NomencladorItem>();
    public DbSet<Practica> Practicas => Set<Practica>();
    public DbSet<ConfigEntry> Config => Set<ConfigEntry>();
    public DbSet<Residente> Residentes => Set<Residente>();
    public DbSet<Institucion> Instituciones => Set<Institucion>();

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        modelBuilder.Entity<NomencladorItem>(e =>
        {
            e.ToTable("NomencladorItems");
            // The catalog code itself is the primary key, which lets Practica.CodigoCirugia, also
            // capped at 20 characters, reference it directly.
            e.HasKey(x => x.Codigo);
            e.Property(x => x.Codigo).HasMaxLength(20);
            e.Property(x => x.Descripcion).IsRequired();
            e.Property(x => x.Especialidad).HasMaxLength(50).IsRequired();
            e.Property(x => x.NivelComplejidad).IsRequired();
        });

        modelBuilder.Entity<Residente>(e =>
        {
            e.ToTable("Residentes");
            e.HasKey(x => x.Id);
            e.Property(x => x.Nombre).HasMaxLength(120).IsRequired();
            e.Property(x => x.Dni).HasMaxLength(20).IsRequired();
            e.Property(x => x.Matricula).HasMaxLength(40).IsRequired();
            e.Property(x => x.Mail).HasMaxLength(120).IsRequired();
            e.Property(x => x.Telefono).HasMaxLength(40).IsRequired();
            // Institucion.ResidenteId is the foreign key for this relationship and is indexed
            // below.
            e.HasMany(x => x.Instituciones).WithOne(i => i.Residente)
                .HasForeignKey(i => i.ResidenteId).OnDelete(DeleteBehavior.Cascade);
        });

        modelBuilder.Entity<Institucion>(e =>
        {
            e.ToTable("Instituciones");
            e.HasKey(x => x.Id);
            e.Property(x => x.Nombre).HasMaxLength(120).IsRequired();
            e.HasIndex(x => x.ResidenteId);
        });

        modelBuilder.Entity<Practica>(e =>
        {
            e.ToTable("Practicas");
            e.HasKey(x => x.Id);
            e.Property(x => x.Diagnostico).IsRequired();
            e.Property(x => x.CodigoCirugia).HasMaxLength(20).IsRequired();
            // The string conversion stores each value's text form, which must fit in 40
            // characters.
            e.Property(x => x.ViaAbordaje).HasConversion<string>().HasMaxLength(40);
            e.Property(x => x.Actuacion).HasConversion<string>().HasMaxLength(40);
            // WithMany() with no argument means NomencladorItem has no collection of practices
            // pointing back to it.
            e.HasOne(x => x.Cirugia).WithMany().HasForeignKey(x => x.CodigoCirugia)
                .OnDelete(DeleteBehavior.Restrict);
            e.HasOne(x => x.Residente).WithMany().HasForeignKey(x => x.ResidenteId)
                .OnDelete(DeleteBehavior.Cascade);
            e.HasOne(x => x.Institucion).WithMany().HasForeignKey(x => x.InstitucionId)
                .OnDelete(DeleteBehavior.Restrict);
            // These are separate single-column indexes on the date and on each foreign key, for
            // queries that filter or join on them.
            e.HasIndex(x => x.Fecha);
            e.HasIndex(x => x.CodigoCirugia);
            e.HasIndex(x => x.ResidenteId);
            e.HasIndex(x => x.InstitucionId);
        });

        modelBuilder.Entity<ConfigEntry>(e =>
        {
            e.ToTable("Config");
            // Config rows are keyed by Clave, so each key can appear at most once.
            e.HasKey(x => x.Clave);
            e.Property(x => x.Clave).HasMaxLength(60);
        });
    }
}
