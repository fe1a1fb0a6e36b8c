using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

public class EngineLoopTests
{
	[Fact]
	public void GameBehavioursRunThroughAwakeStartCoroutinesAndUpdate()
	{
		// Awake: the glow effect takes its own copy of the text's material.
		var glowObject = new GameObject("glow", typeof(TextMeshProUGUI), typeof(CostumeBonusEffect));
		Material glow = glowObject.GetComponent<TextMeshProUGUI>().fontMaterial;

		// Coroutines: the glow ramps up, waits 0.6 s (WaitForSeconds), then fades to zero.
		glowObject.GetComponent<CostumeBonusEffect>().StartEffect();
		PlayerLoop.Run(8);
		Assert.True(glow.GetFloat("_GlowOffset") > 0.05f);
		PlayerLoop.Run(10);
		Assert.True(glow.GetFloat("_GlowOffset") > 0.05f);
		PlayerLoop.Run(30);
		Assert.True(glow.GetFloat("_GlowOffset") < 0.01f);

		// Update: a scroll link follows its linked object every frame.
		var target = new GameObject("target");
		var follower = new GameObject("follower").AddComponent<ScrollLink>();
		follower.SetLinkedObject(target);
		target.transform.position = new Vector3(3, 4, 0);
		PlayerLoop.Tick();
		Assert.Equal(new Vector3(3, 4, 0), follower.transform.position);

		// Start: DontDestroyOnLoad keeps its object through a scene change; a plain object goes.
		var kept = new GameObject("kept").AddComponent<DontDestroyOnLoad>();
		var plain = new GameObject("plain");
		PlayerLoop.Tick();
		SceneManager.RegisterScene("Empty", () => { });
		SceneManager.LoadSceneNow("Empty");
		PlayerLoop.Tick();
		Assert.True(kept != null);
		Assert.True(plain == null);
	}
}
