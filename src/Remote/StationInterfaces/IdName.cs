/*
 * Mutable value-type record pairing a 64-bit id with a name, compared by value.
 */
namespace MManager.Remote.StationInterfaces;

public record struct IdName(long id, string name);
