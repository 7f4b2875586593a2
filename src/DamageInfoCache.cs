/// <summary>
/// The damage lookups kept between frames: which collider belongs to which truck. A mode switch
/// drops them with the old mode's trucks; the next mode's DamageTarget.PrepareAll builds its own.
/// </summary>
public static class DamageInfoCache
{
	public static void Clear()
	{
		DamageTarget.Clear();
	}
}
