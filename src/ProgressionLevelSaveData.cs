/// <summary>
/// The player's result on one level. Saved as "id:medal:score:newlyUnlocked:medalPoints",
/// e.g. "3:2:15400:0:3" (medal None -1, Bronze 0, Silver 1, Gold 2; newlyUnlocked 0 or 1).
/// SaveData joins the levels' strings with ','.
/// </summary>
public class ProgressionLevelSaveData
{
	public int id;
	public Medal medal = Medal.None;
	public int score;
	public bool isNewlyUnlocked;
	public int medalPoints;

	public bool IsComplete()
	{
		return medal != Medal.None;
	}

	public string Serialize()
	{
		return id + ":" + (int)medal + ":" + score + ":" + (isNewlyUnlocked ? 1 : 0) + ":" + medalPoints;
	}

	public void Deserialize(string data)
	{
		if (string.IsNullOrEmpty(data))
		{
			return;
		}

		string[] fields = data.Split(':');
		int medalValue = (int)Medal.None;
		int newly = 0;
		if (fields.Length < 4
			|| !int.TryParse(fields[0], out id)
			|| !int.TryParse(fields[1], out medalValue)
			|| !int.TryParse(fields[2], out score)
			|| !int.TryParse(fields[3], out newly))
		{
			Util.DebugLogWarning("ProgressionLevelSaveData: cannot read \"" + data + "\"");
		}

		if (medalValue < (int)Medal.None || medalValue >= (int)Medal.NumMedals)
		{
			medalValue = (int)Medal.None;
		}
		medal = (Medal)medalValue;
		isNewlyUnlocked = newly != 0;

		// older saves have no medal points: they follow from the medal
		if (fields.Length < 5 || !int.TryParse(fields[4], out medalPoints))
		{
			medalPoints = medalValue + 1;
		}
	}
}
