/// <summary>
/// Contract with one parameterless Get method that returns a string.
/// </summary>
public interface IBaseUrl
{
    string Get();
}
