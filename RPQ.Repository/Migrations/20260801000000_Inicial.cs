/*
 * Builds the SQLite schema in Up and removes it in Down. Up first creates the three tables that
 * have no foreign keys: Config, NomencladorItems and Residentes. It then creates Instituciones,
 * which points at Residentes, and Practicas, which points at the other three. Indexes on every
 * foreign key column and on Fecha come last. Down drops Practicas before the tables it references
 * and Residentes last, so no table is dropped while another still holds a foreign key to it.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RPQ.Repository.Migrations
{
    /// <summary>
    /// Esquema inicial, escrito a mano: las mismas tablas, columnas, claves, relaciones e índices
    /// que RpqDbContextModelSnapshot.
    /// </summary>
    [DbContext(typeof(RpqDbContext))]
    [Migration("20260801000000_Inicial")]
    public partial class Inicial : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Config is keyed by Clave alone, so each key holds at most one Valor. Keys are capped
            // at 60 characters.
            migrationBuilder.CreateTable(
                name: "Config",
                columns: table => new
                {
                    Clave = table.Column<string>(type: "TEXT", maxLength: 60, nullable: false),
                    Valor = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table => table.PrimaryKey("PK_Config", x => x.Clave));

            // The primary key is the text Codigo of up to 20 characters, the same length as
            // Practicas.CodigoCirugia, which refers to it.
            migrationBuilder.CreateTable(
                name: "NomencladorItems",
                columns: table => new
                {
                    Codigo = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    Descripcion = table.Column<string>(type: "TEXT", nullable: false),
                    Especialidad = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    NivelComplejidad = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table => table.PrimaryKey("PK_NomencladorItems", x => x.Codigo));

            // The Autoincrement annotation makes SQLite use AUTOINCREMENT, so an Id freed by a
            // deletion is not handed out again.
            migrationBuilder.CreateTable(
                name: "Residentes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Nombre = table.Column<string>(type: "TEXT", maxLength: 120, nullable: false),
                    Dni = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    Matricula = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    Mail = table.Column<string>(type: "TEXT", maxLength: 120, nullable: false),
                    Telefono = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false)
                },
                constraints: table => table.PrimaryKey("PK_Residentes", x => x.Id));

            migrationBuilder.CreateTable(
                name: "Instituciones",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Nombre = table.Column<string>(type: "TEXT", maxLength: 120, nullable: false),
                    ResidenteId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Instituciones", x => x.Id);
                    // Cascade means that deleting a resident also deletes every institution that
                    // belongs to it.
                    table.ForeignKey(
                        name: "FK_Instituciones_Residentes_ResidenteId",
                        column: x => x.ResidenteId,
                        principalTable: "Residentes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Fecha is kept as TEXT. ViaAbordaje and Actuacion are text columns of up to 40
            // characters rather than integers.
            migrationBuilder.CreateTable(
                name: "Practicas",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Fecha = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Diagnostico = table.Column<string>(type: "TEXT", nullable: false),
                    CodigoCirugia = table.Column<string>(type: "TEXT", maxLength: 20, nullable: false),
                    ResidenteId = table.Column<int>(type: "INTEGER", nullable: false),
                    InstitucionId = table.Column<int>(type: "INTEGER", nullable: false),
                    ViaAbordaje = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false),
                    Actuacion = table.Column<string>(type: "TEXT", maxLength: 40, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Practicas", x => x.Id);
                    // Restrict means a catalogue entry cannot be deleted while any practice still
                    // uses its code.
                    table.ForeignKey(
                        name: "FK_Practicas_NomencladorItems_CodigoCirugia",
                        column: x => x.CodigoCirugia,
                        principalTable: "NomencladorItems",
                        principalColumn: "Codigo",
                        onDelete: ReferentialAction.Restrict);
                    // Restrict here too, so an institution that still has practices cannot be
                    // deleted on its own.
                    table.ForeignKey(
                        name: "FK_Practicas_Instituciones_InstitucionId",
                        column: x => x.InstitucionId,
                        principalTable: "Instituciones",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Cascade means that deleting a resident also deletes that resident's
                    // practices.
                    table.ForeignKey(
                        name: "FK_Practicas_Residentes_ResidenteId",
                        column: x => x.ResidenteId,
                        principalTable: "Residentes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each foreign key column gets its own index. Together with the one on Fecha, this
            // gives lookups by resident, institution or surgery code, and listings sorted by date,
            // an index to use.
            migrationBuilder.CreateIndex(name: "IX_Instituciones_ResidenteId", table: "Instituciones", column: "ResidenteId");
            migrationBuilder.CreateIndex(name: "IX_Practicas_CodigoCirugia", table: "Practicas", column: "CodigoCirugia");
            migrationBuilder.CreateIndex(name: "IX_Practicas_Fecha", table: "Practicas", column: "Fecha");
            migrationBuilder.CreateIndex(name: "IX_Practicas_InstitucionId", table: "Practicas", column: "InstitucionId");
            migrationBuilder.CreateIndex(name: "IX_Practicas_ResidenteId", table: "Practicas", column: "ResidenteId");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Config has no relations, so its position in this order does not matter. Practicas
            // must be dropped before the three tables it references, and Instituciones before
            // Residentes.
            migrationBuilder.DropTable(name: "Config");
            migrationBuilder.DropTable(name: "Practicas");
            migrationBuilder.DropTable(name: "Instituciones");
            migrationBuilder.DropTable(name: "NomencladorItems");
            migrationBuilder.DropTable(name: "Residentes");
        }
    }
}
