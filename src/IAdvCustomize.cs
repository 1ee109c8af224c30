/// <summary>
/// A component that registers its script commands on an AdvExecuter.
/// </summary>
public interface IAdvCustomize
{
}
