using UnityEngine;

namespace Start
{
	/// <summary>The first scene: a camera and the intro movie's player (VideoController), with a blank movie.</summary>
	public static class IntroScene
	{
		/// <summary>Game seconds the blank intro movie lasts.</summary>
		public const float MovieLength = 2f;

		public static void Build()
		{
			Camera cam = SceneKit.MainCamera("Main Camera", new Vector3(0f, 0f, -10f), 5f);
			cam.gameObject.AddComponent<VideoCamera>();

			GameObject video = SceneKit.Make("Video");
			AudioClip sound = SceneKit.Placeholder<AudioClip>("intro");
			sound.length = MovieLength;
			MovieTexture movie = SceneKit.Placeholder<MovieTexture>("intro");
			movie.duration = MovieLength;
			movie.audioClip = sound;
			MeshRenderer screen = video.AddComponent<MeshRenderer>();
			screen.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
			screen.sharedMaterial.mainTexture = movie;
			video.AddComponent<VideoController>();

			SceneKit.Activate(cam.gameObject, video);
		}
	}
}
