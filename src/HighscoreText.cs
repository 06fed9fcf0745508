/*
 * Shows the high score of the skin currently selected in SnakeSkinSelector, refreshed only when
 * UpdateHS is called; Start publishes Instance for other scripts.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(Text))]
public class HighscoreText : MonoBehaviour
{
    public static HighscoreText Instance;
    private Text highscore;
    void Start()
    {
        Instance = this;
    }

    public void UpdateHS()
    {
            highscore = GetComponent<Text>();
            highscore.text = "Highscore: " + SnakeSkinSelector.Instance.snakeSkins[SnakeSkinSelector.Instance.currIndex].highscore.ToString();
    }

    // Update is called once per frame
    void Update(){
    }
}
