/*
 * A tutorial social user that returns a fixed name and picture URL and a generated high score.
 */
using UnityEngine;

namespace Alsanor.Adv5.Services
{
	public class TutorialUser : RemoteSocialUser
	{
		private readonly string name;
		private readonly string pictureUrl;

		public TutorialUser(string userId, string name, string pictureUrl)
		{
			this.id = userId;
			this.name = name;
			this.pictureUrl = pictureUrl;
		}

		public override string GetName()
		{
			return name;
		}

		public override string GetPictureUrl()
		{
			return pictureUrl;
		}

		public override long GetHighScore(string chapterId, int sceneNumber)
		{
			return GenerateHighScore(chapterId, sceneNumber);
		}

		private long GenerateHighScore(string chapterId, int sceneNumber)
		{
			// Reseeds the shared UnityEngine.Random from the chapter and scene, so the same pair
			// repeats its score within a process. Range returns -100 to 99, which keeps scores
			// within about 2 percent of 615000.
			Random.InitState((chapterId + sceneNumber).GetHashCode());

			const float avgScore = 615000;
			const int offset = 100;
			float fluctuation = Random.Range(-offset, offset) * 0.0002f;
			return (long) avgScore + (long) (avgScore * fluctuation);
		}
	}
}
