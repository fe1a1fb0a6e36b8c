// Stand-in for VoxelBusters Native Plugins' game services (VoxelBusters.NativePlugins: GameServices, LocalUser,
// Achievement): the device's game-centre account is a local player, signed in on request (the sign-in kept in the
// device's data folder), whose achievement progress the device keeps there too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VoxelBusters.NativePlugins
{
	public delegate void ReportProgressCompletion(bool success, string error);

	public delegate void LoadAchievementsCompletion(Achievement[] achievements, string error);

	public delegate void GameServiceViewClosed(string error);

	public class Achievement
	{
		internal Achievement(string globalIdentifier, double percentageCompleted)
		{
			GlobalIdentifier = globalIdentifier;
			PercentageCompleted = percentageCompleted;
		}

		public string GlobalIdentifier { get; }
		public double PercentageCompleted { get; internal set; }
	}

	public class LocalUser
	{
		public delegate void AuthenticationCompletion(bool success, string error);

		public delegate void SignOutCompletion(bool success, string error);

		// Signed in until the player signs out: the device keeps the sign-in with its data (the host's data folder).
		public bool IsAuthenticated => File.Exists(SignInFile);

		// The player's id on the game services, known once signed in.
		public string Identifier => IsAuthenticated ? File.ReadAllText(SignInFile) : null;

		static string SignInFile => Path.Combine(UnityEngine.Application.persistentDataPath, "GameServicesSignIn.txt");

		// Signs in the account running the game on this machine; its id is made from the account name.
		public void Authenticate(AuthenticationCompletion onCompletion)
		{
			string name = Environment.UserName ?? string.Empty;
			ulong hash = 14695981039346656037UL;
			foreach (char c in name)
			{
				hash = (hash ^ c) * 1099511628211UL;
			}
			File.WriteAllText(SignInFile, "G:" + (hash % 10000000000UL).ToString("D10"));
			onCompletion?.Invoke(true, null);
		}

		public void SignOut(SignOutCompletion onCompletion)
		{
			File.Delete(SignInFile);
			onCompletion?.Invoke(true, null);
		}
	}

	public class GameServices
	{
		const string NOT_AUTHENTICATED = "The local user is not authenticated.";

		readonly Dictionary<string, Achievement> _achievements = File.Exists(AchievementsFile)
			? File.ReadAllLines(AchievementsFile).Select(line => line.Split(' ')).ToDictionary(p => p[0], p => new Achievement(p[0], double.Parse(p[1])))
			: new Dictionary<string, Achievement>();

		static string AchievementsFile => Path.Combine(UnityEngine.Application.persistentDataPath, "GameServicesAchievements.txt");

		public LocalUser LocalUser { get; } = new LocalUser();

		public void ReportProgressWithGlobalID(string globalID, double progress, ReportProgressCompletion onCompletion)
		{
			if (!LocalUser.IsAuthenticated)
			{
				onCompletion?.Invoke(false, NOT_AUTHENTICATED);
				return;
			}
			if (_achievements.TryGetValue(globalID, out Achievement achievement))
			{
				// Progress on an achievement never goes back.
				achievement.PercentageCompleted = Math.Max(achievement.PercentageCompleted, progress);
			}
			else
			{
				_achievements.Add(globalID, new Achievement(globalID, progress));
			}
			File.WriteAllLines(AchievementsFile, _achievements.Values.Select(a => a.GlobalIdentifier + " " + a.PercentageCompleted));
			Console.WriteLine("[device] achievement " + globalID + ": " + _achievements[globalID].PercentageCompleted + "%");
			onCompletion?.Invoke(true, null);
		}

		public void LoadAchievements(LoadAchievementsCompletion onCompletion)
		{
			if (!LocalUser.IsAuthenticated)
			{
				onCompletion?.Invoke(null, NOT_AUTHENTICATED);
				return;
			}
			onCompletion?.Invoke(_achievements.Values.ToArray(), null);
		}

		// The achievements view is shown and closed by the player.
		public void ShowAchievementsUI(GameServiceViewClosed onCompletion)
		{
			onCompletion?.Invoke(LocalUser.IsAuthenticated ? null : NOT_AUTHENTICATED);
		}
	}
}
