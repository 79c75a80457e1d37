/*
 * Sends scores to a remote highscore service and fetches score lists from it, using HTTP form
 * posts that each run as a coroutine on this component. Callers reach it through the static
 * Instance, which Awake sets, so the component must be awake before any call.
 */
using UnityEngine;
using System.Collections;

public class Highscore : MonoBehaviour
{
	static Highscore	instance;
	static public Highscore Instance
	{
		get{ return instance;}
	}
	
	/// <summary>
	/// Read on every access. The environment variable overrides the built-in address whenever it is
	/// set.
	/// </summary>
	static string HIGHSCORE_URL { get { return System.Environment.GetEnvironmentVariable("HIGHSCORE_URL") ?? "http://127.0.0.1:8888/ScoreEngine/highscores.php"; } }
	
	void Awake()
	{
		instance = this;
	}
	
	public void PostHighscore()
	{
		StartCoroutine(PostHighscoreAsync());
	}
	
	IEnumerator PostHighscoreAsync()
	{
		WWWForm form = new WWWForm();
		
		form.AddField("cmd","postHighscore");
		form.AddField("game","goudeneeuw");
		form.AddField("userID", GameManager.Instance.Player.Name);
		form.AddField("difficulty", (int)GameManager.Instance.Player.GetDifficulty);
		form.AddField("score", GameManager.Instance.Player.TotalWealth);
		form.AddField("appVersion",CurrentBundleVersion.version);
		
		WWW www = new WWW( HIGHSCORE_URL, form);
		// Nothing reads the response or any error after the post completes.
		yield return www;
	}
	
	public delegate void HighscoreCallback(string result);
	
	public void GetHighscores(int difficulty, int numScores, HighscoreCallback callback)
	{
		StartCoroutine(GetHighscoresAsync(difficulty, numScores, callback));
	}
	
	IEnumerator GetHighscoresAsync(int difficulty, int numScores, HighscoreCallback callback)
	{
		WWWForm form = new WWWForm();
		
		form.AddField("cmd","getHighscores");
		form.AddField("game","goudeneeuw");
		form.AddField("difficulty", difficulty);
		form.AddField("numScores", numScores);
		form.AddField("appVersion",CurrentBundleVersion.version);
		
		WWW www = new WWW( HIGHSCORE_URL, form);
		yield return www;
		
		// On a failed request the callback is never invoked, so callers keep whatever they already
		// had.
		if(string.IsNullOrEmpty(www.error))
		{
			callback.Invoke(www.text);
		}
	}
}
