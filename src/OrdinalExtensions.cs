/// <summary>
/// Places as shown to the player: 1 gives "1st", 2 "2nd", 11 "11th", 22 "22nd".
/// </summary>
public static class OrdinalExtensions
{
	public static string ToOrdinal(this int number)
	{
		int tens = number % 100;
		string suffix = "th";
		if (tens < 11 || tens > 13)
		{
			switch (number % 10)
			{
				case 1: suffix = "st"; break;
				case 2: suffix = "nd"; break;
				case 3: suffix = "rd"; break;
			}
		}
		return number + suffix;
	}
}
