/*
 * A vehicle recorded by model; External documents must name one.
 */
namespace Shared.Data.Entities;

public class Vehicle : Entity
{
    public string Model { get; set; } = string.Empty;
}
