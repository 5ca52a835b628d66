namespace Server.Client.Models;

/// <summary>The answers of the five-point quality checklist.</summary>
public class DummyQualityControlModel
{
    public bool Parameter1 { get; set; }
    public bool Parameter2 { get; set; }
    public bool Parameter3 { get; set; }
    public bool Parameter4 { get; set; }
    public bool Parameter5 { get; set; }
}
