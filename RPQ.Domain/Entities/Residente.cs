namespace RPQ.Domain.Entities;

/// <summary>Residente que usa el programa, con las instituciones donde rota.</summary>
public class Residente
{
    public int Id { get; set; }
    public string Nombre { get; set; } = "";
    public string Dni { get; set; } = "";
    public string Matricula { get; set; } = "";
    public string Mail { get; set; } = "";
    public string Telefono { get; set; } = "";
    public List<Institucion> Instituciones { get; set; } = new();
}
