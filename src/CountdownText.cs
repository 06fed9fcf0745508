using UnityEngine;
using UnityEngine.UI;
using System.Collections;

//Make sure the script requires a texture
[RequireComponent(typeof(Texture))]

public class CountdownText : MonoBehaviour {

	//Delegate for the countdown
	public delegate void CountdownFinished();
	/// <summary>
	/// Raised by any click or tap while this page is active; nothing checks whether the text has
	/// faded in first.
	/// </summary>
	public static event CountdownFinished OnCountdownFinished; 
	
	//Text component
	private Text countdown;
	
	//Use for monobehaviour
	void OnEnable ()
	{
		//Get access to the component and store it in the variable
		countdown = GetComponent<Text>();
		Color col = countdown.color;
		col.a = 0f;
		countdown.color = col;

		// Alpha starts at 0 so that Update immediately begins a fade-in.
		countdown.text = "Tap";
	}

	void Update()
	{
		//Detect touch or mouse click start countdown
		if (Input.GetMouseButtonDown(0))
		{
			// Invoked directly, so there must be at least one subscriber or this call throws.
			OnCountdownFinished();
		}

		else if(countdown.color.a <= 0.1f)
		{
			//Only one fade at a time
			StopAllCoroutines();

			//Call the fade function with the desired opacity and duration
			StartCoroutine(FadeText(countdown, 1f, 0.75f));
		}

		else if(countdown.color.a >= 1)
		{
			//Call the fade function with the desired opacity and duration
			StartCoroutine(FadeText(countdown, 0.1f, 0.75f));
		}
	}
	
	//Coroutine for fading the alpha on the text
	IEnumerator FadeText(Text textToFade, float targetOpacity, float duration)
	{
		//Get the current text color
		Color color = textToFade.color;
		
		//Starting opacity
		float startOpacity = color.a;
		
		//Time elapsed during fade
		float t = 0f;
		
		while(t<duration)
		{
			//Make an interpolation between the opacity target and the current to create
			//a smooth fading effect
			t+=Time.deltaTime;
			float blend = Mathf.Clamp01(t/duration);
			color.a = Mathf.Lerp(startOpacity, targetOpacity, blend);

			//Set the opacity
			textToFade.color = color;
			yield return null;
		}
	}
}
