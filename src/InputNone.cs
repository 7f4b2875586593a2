/// <summary>
/// No input: the truck is not driven from here (a remote truck, a finished run).
/// </summary>
public class InputNone : InputBase
{
}
