/// <summary>
/// The drag event's finish screen (the drag mode keeps a field of this type).
/// </summary>
public class UIEndDragFinish : Menu
{
}
