/*
 * Starts the program with ball rotation on and drives it through Play.Run steps: the ball's parts
 * turn while rotation is on, hold still after one toggleRotation tap and turn again after a second
 * tap. Each shading toggle sets its material property to one value on every part, and a second tap
 * sets another. The openURL button prints its link.
 */
using UnityEngine;
using Xunit;

public class DemoTests
{
	static float Value(string part, string property) { return Play.Get<MeshRenderer>("Ball/" + part).material.GetFloat(property); }

	[Fact]
	public void PartsTurnUntilStoppedAndEachToggleFlipsItsValueOnEveryPart()
	{
		demo.ballsRotation = true;
		Program.Start(true);
		// Host.Output is where the stubs print Debug.Log, OpenURL and Analytics lines; pointing it
		// at the same StringWriter as Play.Log lets the last assert read the printed link.
		Host.Output = Play.Log = new System.IO.StringWriter();
		Play.Run("wait 1");
		float turned = Program.Resolve("Ball/Body").transform.localEulerAngles.y;
		Assert.InRange(turned, 55f, 70f);
		Play.Run("tap demo toggleRotation", "wait 1");
		// Compared to three decimal places, so the stopped parts must keep the exact angle from
		// before the tap.
		Assert.Equal(turned, Program.Resolve("Ball/Body").transform.localEulerAngles.y, 3);
		Play.Run("tap demo toggleRotation", "wait 1");
		Assert.True(Program.Resolve("Ball/Eyes").transform.localEulerAngles.y > turned + 50f);

		string[] toggles = { "toggleOutline", "toggleShade", "toggleShadow", "toggleDiffuse" };
		string[] properties = { "_OutlineWidth", "_ShadePower", "_ShadowPower", "_DiffusePower" };
		// Values after the first tap of each toggle, in the order of toggles and properties;
		// second holds the values after the tap that follows.
		float[] first = { 0f, 0f, 0f, 1f };
		float[] second = { 0.5f, 1f, 0.2f, 0f };
		for (int i = 0; i < toggles.Length; i++) {
			Play.Run("tap demo " + toggles[i]);
			foreach (string part in new[] { "Body", "Stripe", "Eyes" }) { Assert.Equal(first[i], Value(part, properties[i])); }
			Play.Run("tap demo " + toggles[i]);
			Assert.Equal(second[i], Value("Stripe", properties[i]));
		}
		Play.Run("tap demo openURL");
		Assert.Contains("[open url] https://publisher.example/assets", Play.Log.ToString());
	}
}
