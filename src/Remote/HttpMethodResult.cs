/*
 * Immutable record pairing a success flag with an integer code and string data.
 */
namespace MManager.Remote;

public record HttpMethodResult(bool Succeed, int Code, string Data);
