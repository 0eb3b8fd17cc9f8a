/*
 * Fades the alpha of the TextMeshPro on its object toward a target over a set time, then removes
 * itself. Callers set duration, alpha and start, then call Play. A start of -1 keeps the text's
 * current alpha as the starting point, and a zero duration sets the target at once.
 */
using UnityEngine;

public class TMProAlpha : MonoBehaviour
{

	public float duration;

	public float alpha;

	public float start;

	private TMPro.TextMeshPro text;

	private bool isPlaying;

	private float deltaAlpha;

	private float currentAlpha;

	private float finalAlpha;

	public void Awake ()
	{
		text = GetComponent<TMPro.TextMeshPro> ();
		isPlaying = false;

		if (text == null) {
			Debug.LogError (this.gameObject.name + " has no Text Mesh Pro component");
		} 

	}

	public void Play()
	{
		if (duration == 0) {
			text.color = new Color (text.color.r, text.color.g, text.color.b, alpha);
			isPlaying = false;
			Destroy(this);

		} else {

			if (start != -1f) {
				text.color = new Color (text.color.r, text.color.g, text.color.b, start);					
			}

			currentAlpha = text.color.a;
			finalAlpha = alpha;
			// Rate per second: for example, going from 0 to 1 over 0.5 s gives 2, about 0.033 per
			// frame at 60 fps.
			deltaAlpha = (finalAlpha - currentAlpha) / duration;
			isPlaying = true;
		}
	}

	private void Update()
	{
		if (!isPlaying) return;

		float prevAlpha = currentAlpha;

		currentAlpha += deltaAlpha * Time.deltaTime;

		// Snaps to the target once a step crosses it in either direction, so the check below can
		// end the fade.
		if (finalAlpha >= prevAlpha && finalAlpha <= currentAlpha
		    || finalAlpha >= currentAlpha && finalAlpha <= prevAlpha)
			currentAlpha = finalAlpha;

		Color col = text.color;
		col.a = currentAlpha;
		text.color = col;

		if (Mathf.Abs(currentAlpha - finalAlpha) < float.Epsilon) 
		{
			isPlaying = false;

			Destroy(this);
		}
	}

}
