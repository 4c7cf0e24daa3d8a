/*
 * Maps each announcer event to a group of audio clips and picks one clip from that group at
 * random. The asset holds one serialized group per event, sorted into nested categories for kills,
 * capture the flag, deathmatch, match events, game start and end, teams, and the numbers twenty
 * down to one. GetAudioclipForEvent switches on the event to find its group and hands it to
 * GetRandomClipUsingWeight. That method walks the group's chance array as a running total against
 * one Random.value draw.
 */
using UnityEngine;

public class AnnouncerPack : ScriptableObject
{
	/// <summary>
	/// One event's candidate clips. sound and chance are read as parallel arrays, where chance[i]
	/// is the share of draws that should return sound[i].
	/// </summary>
	[System.Serializable]
	public class AnnouncerWeightedSoundGroup
	{
		public AudioClip[] sound;
		public int[] weight;
		public float[] chance;
	}

	[System.Serializable]
	public class Kills
	{
		public AnnouncerWeightedSoundGroup killStreak3;
		public AnnouncerWeightedSoundGroup killStreak4;
		public AnnouncerWeightedSoundGroup killStreak5;
		public AnnouncerWeightedSoundGroup killStreak8;
		public AnnouncerWeightedSoundGroup killStreak10;
		public AnnouncerWeightedSoundGroup denied;
	}
	/// <summary>
	/// Each category is a private serialized field, so its groups are set on the asset and reached
	/// only through the event switch below.
	/// </summary>
	[SerializeField]
	private Kills _kills;

	[System.Serializable]
	public class CTF
	{
		public AnnouncerWeightedSoundGroup flagPickedUp;
		public AnnouncerWeightedSoundGroup flagCaptured;
		public AnnouncerWeightedSoundGroup flagReturned;
	}
	[SerializeField]
	private CTF _ctf;

	[System.Serializable]
	public class DeathMatch
	{
		public AnnouncerWeightedSoundGroup killsRemaining;
		public AnnouncerWeightedSoundGroup oneKillRemains;
	}
	[SerializeField]
	private DeathMatch _deathMatch;

	[System.Serializable]
	public class Events
	{
		public AnnouncerWeightedSoundGroup takeTheLead;
		public AnnouncerWeightedSoundGroup overclock;
		public AnnouncerWeightedSoundGroup eventSpawn;
	}
	[SerializeField]
	private Events _events;

	[System.Serializable]
	public class GameEnd
	{
		public AnnouncerWeightedSoundGroup oneMinuteRemains;
		public AnnouncerWeightedSoundGroup thirtySecondsRemains;
		public AnnouncerWeightedSoundGroup victory;
		public AnnouncerWeightedSoundGroup loss;
		public AnnouncerWeightedSoundGroup tied;
	}
	[SerializeField]
	private GameEnd _gameEnd;

	[System.Serializable]
	public class GameStart
	{
		public AnnouncerWeightedSoundGroup matchStart;
		public AnnouncerWeightedSoundGroup teamID;
	}
	[SerializeField]
	private GameStart _gameStart;

	[System.Serializable]
	public class Teams
	{
		public AnnouncerWeightedSoundGroup redTeam;
		public AnnouncerWeightedSoundGroup blueTeam;
	}
	[SerializeField]
	private Teams _teams;

	/// <summary>
	/// Each field backs the matching number event from Twenty down to One, and GetAudioclipForEvent
	/// has one case per field.
	/// </summary>
	[System.Serializable]
	public class Numbers
	{
		public AnnouncerWeightedSoundGroup twenty;
		public AnnouncerWeightedSoundGroup nineteen;
		public AnnouncerWeightedSoundGroup eighteen;
		public AnnouncerWeightedSoundGroup seventeen;
		public AnnouncerWeightedSoundGroup sixteen;
		public AnnouncerWeightedSoundGroup fifteen;
		public AnnouncerWeightedSoundGroup fourteen;
		public AnnouncerWeightedSoundGroup thirteen;
		public AnnouncerWeightedSoundGroup twelve;
		public AnnouncerWeightedSoundGroup eleven;
		public AnnouncerWeightedSoundGroup ten;
		public AnnouncerWeightedSoundGroup nine;
		public AnnouncerWeightedSoundGroup eight;
		public AnnouncerWeightedSoundGroup seven;
		public AnnouncerWeightedSoundGroup six;
		public AnnouncerWeightedSoundGroup five;
		public AnnouncerWeightedSoundGroup four;
		public AnnouncerWeightedSoundGroup three;
		public AnnouncerWeightedSoundGroup two;
		public AnnouncerWeightedSoundGroup one;
	}
	[SerializeField]
	private Numbers _numbers;

	/// <summary>
	/// Returns sound[i] for the first i whose running chance total exceeds a single draw. With
	/// chance {0.5, 0.3, 0.2} and a draw of 0.6, the totals go 0.5 then 0.8, so sound[1] is
	/// returned. Chances are not normalized: if they add up to less than the draw, or chance is
	/// empty, the last sound is returned.
	/// </summary>
	private AudioClip GetRandomClipUsingWeight(AnnouncerWeightedSoundGroup soundGroup)
	{
		// One draw per call. Random.value can return both 0 and 1, and a draw of 1 falls through
		// to the last sound unless the totals exceed 1.
		float randomValue = Random.value;
		float totalChance = 0f;
		// Each chance index is also used on sound, so sound needs at least as many entries as
		// chance.
		for(int i=0; i  < soundGroup.chance.Length; i++)
		{
			totalChance += soundGroup.chance[i];
			// A zero chance leaves the total unchanged, so its sound is never picked here; it can
			// only come back as the fallback when it is last.
			if(randomValue < totalChance)
			{
				return soundGroup.sound[i];
			}
		}
		// Fallback for draws the totals never pass; it needs sound to hold at least one clip.
		return soundGroup.sound[soundGroup.sound.Length-1];
    }

	/// <summary>
	/// Each case passes the group stored for that event. The group must be set in the asset, since
	/// its arrays are read without checks.
	/// </summary>
	public AudioClip GetAudioclipForEvent(Enums.AnnouncerEvents announcerEvent)
	{
		switch (announcerEvent) {
			case Enums.AnnouncerEvents.KillStreak3:
				return GetRandomClipUsingWeight(_kills.killStreak3);
			case Enums.AnnouncerEvents.KillStreak4:
				return GetRandomClipUsingWeight(_kills.killStreak4);
			case Enums.AnnouncerEvents.KillStreak5:
				return GetRandomClipUsingWeight(_kills.killStreak5);
			case Enums.AnnouncerEvents.KillStreak8:
				return GetRandomClipUsingWeight(_kills.killStreak8);
			case Enums.AnnouncerEvents.KillStreak10:
				return GetRandomClipUsingWeight(_kills.killStreak10);
			case Enums.AnnouncerEvents.Denied:
				return GetRandomClipUsingWeight(_kills.denied);
			case Enums.AnnouncerEvents.FlagPickedUp:
				return GetRandomClipUsingWeight(_ctf.flagPickedUp);
			case Enums.AnnouncerEvents.FlagCaptured:
				return GetRandomClipUsingWeight(_ctf.flagCaptured);
			case Enums.AnnouncerEvents.FlagReturned:
				return GetRandomClipUsingWeight(_ctf.flagReturned);
			case Enums.AnnouncerEvents.TakeTheLead:
				return GetRandomClipUsingWeight(_events.takeTheLead);
			case Enums.AnnouncerEvents.Overclock:
				return GetRandomClipUsingWeight(_events.overclock);
			case Enums.AnnouncerEvents.EventSpawn:
				return GetRandomClipUsingWeight(_events.eventSpawn);
			case Enums.AnnouncerEvents.KillsRemaining:
				return GetRandomClipUsingWeight(_deathMatch.killsRemaining);
			case Enums.AnnouncerEvents.OneKillRemains:
				return GetRandomClipUsingWeight(_deathMatch.oneKillRemains);
			case Enums.AnnouncerEvents.OneMinuteRemains:
				return GetRandomClipUsingWeight(_gameEnd.oneMinuteRemains);
			case Enums.AnnouncerEvents.ThirtySecondsRemains:
				return GetRandomClipUsingWeight(_gameEnd.thirtySecondsRemains);
			case Enums.AnnouncerEvents.Victory:
				return GetRandomClipUsingWeight(_gameEnd.victory);
			case Enums.AnnouncerEvents.Loss:
				return GetRandomClipUsingWeight(_gameEnd.loss);
			case Enums.AnnouncerEvents.Tied:
				return GetRandomClipUsingWeight(_gameEnd.tied);
			case Enums.AnnouncerEvents.MatchStart:
				return GetRandomClipUsingWeight(_gameStart.matchStart);
			case Enums.AnnouncerEvents.TeamID:
				return GetRandomClipUsingWeight(_gameStart.teamID);
			case Enums.AnnouncerEvents.RedTeam:
				return GetRandomClipUsingWeight(_teams.redTeam);
			case Enums.AnnouncerEvents.BlueTeam:
				return GetRandomClipUsingWeight(_teams.blueTeam);
			case Enums.AnnouncerEvents.Twenty:
				return GetRandomClipUsingWeight(_numbers.twenty);
			case Enums.AnnouncerEvents.Nineteen:
				return GetRandomClipUsingWeight(_numbers.nineteen);
			case Enums.AnnouncerEvents.Eighteen:
				return GetRandomClipUsingWeight(_numbers.eighteen);
			case Enums.AnnouncerEvents.Seventeen:
				return GetRandomClipUsingWeight(_numbers.seventeen);
			case Enums.AnnouncerEvents.Sixteen:
				return GetRandomClipUsingWeight(_numbers.sixteen);
			case Enums.AnnouncerEvents.Fifteen:
				return GetRandomClipUsingWeight(_numbers.fifteen);
			case Enums.AnnouncerEvents.Fourteen:
				return GetRandomClipUsingWeight(_numbers.fourteen);
			case Enums.AnnouncerEvents.Thirteen:
				return GetRandomClipUsingWeight(_numbers.thirteen);
			case Enums.AnnouncerEvents.Twelve:
				return GetRandomClipUsingWeight(_numbers.twelve);
			case Enums.AnnouncerEvents.Eleven:
				return GetRandomClipUsingWeight(_numbers.eleven);
			case Enums.AnnouncerEvents.Ten:
				return GetRandomClipUsingWeight(_numbers.ten);
			case Enums.AnnouncerEvents.Nine:
				return GetRandomClipUsingWeight(_numbers.nine);
			case Enums.AnnouncerEvents.Eight:
				return GetRandomClipUsingWeight(_numbers.eight);
			case Enums.AnnouncerEvents.Seven:
				return GetRandomClipUsingWeight(_numbers.seven);
			case Enums.AnnouncerEvents.Six:
				return GetRandomClipUsingWeight(_numbers.six);
			case Enums.AnnouncerEvents.Five:
				return GetRandomClipUsingWeight(_numbers.five);
			case Enums.AnnouncerEvents.Four:
				return GetRandomClipUsingWeight(_numbers.four);
			case Enums.AnnouncerEvents.Three:
				return GetRandomClipUsingWeight(_numbers.three);
			case Enums.AnnouncerEvents.Two:
				return GetRandomClipUsingWeight(_numbers.two);
			case Enums.AnnouncerEvents.One:
				return GetRandomClipUsingWeight(_numbers.one);
			// Events with no group in this pack log an error and return null, so callers must
			// handle a null clip.
			default:
				Logger.Error("Case not found");
				return null;
		}
	}
}
