/// <summary>
/// Declares a public class that has no members or behavior.
/// </summary>
public class ValtelorDataGenerators
{
}
