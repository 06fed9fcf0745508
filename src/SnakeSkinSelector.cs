/*
 * Runs the snake skin menu: SnakeSkins holds each skin's settings and progress, and
 * SnakeSkinSelector picks, shows and persists them. Start loads saved progress, restores the saved
 * index (falling back to 0 when it is past the end), then sets the play button and swaps the skin
 * in. Changing skin moves the previous model back under the inactive holder, activates the new
 * one, points the bush and grass pools at its first child, rebuilds the menu tail and refreshes
 * the high score. Progress is saved as XML of the whole skin array in one PlayerPrefs string, but
 * only unlocked, prestige level and high score are read back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SnakeSkins
{
    /// <summary>
    /// Key for matching saved entries in LoadPlayerValues and the exact child name changeSnakeSkin
    /// looks up under inactiveSnakesHolder; IAPManager compares it case-insensitively with product
    /// ids.
    /// </summary>
    public string snakeName;
    [TextArea(5, 10)]
    public string descrip;
    public bool unlocked;
    public bool unlockable;
    public bool purchaseable;
    public float addPointBase;
    public float addLevelBase;
    public int highscore;
    public float costToPurchase;
    public int chanceToUnlock;
    public int chanceToPrestige;
    /// <summary>
    /// Sets how many tail segments createStartMenuTail adds, capped at 50, and is shown after
    /// "level" in the name label.
    /// </summary>
    public int prestigeLvl;
    /// <summary>
    /// Skins with available false are skipped by moveRight and moveLeft, and fixPlayButton shows
    /// neither a price nor LOCKED for them.
    /// </summary>
    public bool available = true;
}

[Serializable]
public class SnakeSkinSelector : MonoBehaviour
{
    public static SnakeSkinSelector Instance;
    public GameObject snakeDescriptionUI;
    public Text snakeName;
    public Text snakeDescription;
    public Button playButton;
    public GameObject inactiveSnakesHolder;
    public SnakeSkins[] snakeSkins;
    public GameObject currSnake;
    public int currIndex;
    public GameObject[] entireSnake;
    public GameObject grassScript;
    public GameObject bushScript;
    BushPool bushP;
    GrassPool grassP;

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        bushP = bushScript.GetComponent<BushPool>();
        grassP = grassScript.GetComponent<GrassPool>();

        LoadPlayerValues();

        // A missing key yields 0; an index at or past the array length falls back to 0 on the next
        // line.
        currIndex = PlayerPrefs.GetInt("CurrentIndex");
        if (currIndex >= snakeSkins.Length) currIndex = 0;

        // Runs after LoadPlayerValues so the button reflects the saved unlocked flags.
        fixPlayButton();
        changeSnakeSkin();
    }

    public void createStartMenuTail()
    {
        // Example: prestigeLvl 3 with a one-entry entireSnake makes a four-entry array holding the
        // head and segments 10, 20 and 30 units to its left.
        int numOfTails = snakeSkins[currIndex].prestigeLvl;
        if (numOfTails > 50) numOfTails = 50;
        entireSnake[0] = currSnake.transform.Find("head").gameObject;
        // The existing entries are copied to the front, and the loop then overwrites slots 1
        // through numOfTails with new segments.
        GameObject[] newSnake = new GameObject[entireSnake.Length + numOfTails];
        entireSnake.CopyTo(newSnake, 0);

        for(int i = 1; i <= numOfTails; i++)
        {
            Vector2 pos = Vector2.zero;
            pos.x = newSnake[i - 1].transform.position.x - 10f;
            pos.y = newSnake[i - 1].transform.position.y;
            GameObject tail = currSnake.transform.Find("head").gameObject.GetComponentInChildren<TapController>().snakeBody;
            newSnake[i] = (GameObject)Instantiate(tail, pos, Quaternion.identity);
            newSnake[i].SetActive(true);
            // Parented alongside the head so snakeFollow, which follows the previous sibling,
            // chains each segment behind the one before it.
            newSnake[i].transform.parent = currSnake.transform.Find("head").gameObject.transform.parent.transform;
        }
        entireSnake = newSnake;
    }

    public void LoadPlayerValues()
    {

        XmlSerializer serializer = new XmlSerializer(typeof(SnakeSkins[]));
        string data = PlayerPrefs.GetString("SnakeValues");
        SnakeSkins[] snakeVals;
        // An absent key returns an empty string, so nothing is loaded and the inspector values
        // stay.
        if(data.Length > 0)
        {
            using (StringReader reader = new StringReader(data))
            {
                snakeVals = serializer.Deserialize(reader) as SnakeSkins[];
            }

            // Matching is by name, so saved entries with no matching skin are ignored; cost,
            // description and availability always keep their inspector values.
            for (int i = 0; i < snakeVals.Length; i++)
            {
                for (int x = 0; x < snakeSkins.Length; x++)
                {
                    if (snakeSkins[x].snakeName == snakeVals[i].snakeName)
                    {
                        snakeSkins[x].unlocked = snakeVals[i].unlocked;
                        snakeSkins[x].prestigeLvl = snakeVals[i].prestigeLvl;
                        snakeSkins[x].highscore = snakeVals[i].highscore;
                    }
                }
            }
        }

    }

    public void SavePlayerValues()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(SnakeSkins[]));
        using (StringWriter writer = new StringWriter())
        {
            // Serializes every public field of every skin, not only the three that
            // LoadPlayerValues reads back.
            serializer.Serialize(writer, snakeSkins);
            PlayerPrefs.SetString("SnakeValues",writer.ToString());
        }
    }
    public void changeSnakeSkin()
    {
        // A child under this object means a snake is currently shown, so it is returned to the
        // inactive holder before the new one is taken out.
        if(transform.childCount > 0)
        { 
           currSnake.transform.parent = inactiveSnakesHolder.transform;
        }

        currSnake = inactiveSnakesHolder.transform.Find(snakeSkins[currIndex].snakeName).gameObject;
        currSnake.transform.parent = transform;
        currSnake.SetActive(true);
        // The pools measure distances to the skin's first child, so each skin model must keep its
        // head object there.
        bushP.player = currSnake.transform.GetChild(0).gameObject;
        grassP.player = currSnake.transform.GetChild(0).gameObject;
        Vector3 ssheadPos = Vector3.zero;
        ssheadPos.x = 1.5f;
        ssheadPos.y = 0;
        ssheadPos.z = 0;
        currSnake.transform.Find("head").position = ssheadPos;
        // Slot 0 always holds the head; later slots are the previous tail segments, destroyed
        // below before createStartMenuTail rebuilds them.
        if(entireSnake == null || entireSnake.Length <= 0)
        {
            entireSnake = new GameObject[1];
            entireSnake[0] = currSnake.transform.Find("head").gameObject;
        }
        for(int i = 1; i < entireSnake.Length; i++)
        {
            Destroy(entireSnake[i]);
        }
        HighscoreText.Instance.UpdateHS();
        createStartMenuTail();
    }

    public void fixPlayButton()
    {
        Text buttonText = playButton.GetComponentInChildren<Text>();
        // Purchasable wins over unlockable, and if no branch matches, the button keeps its
        // previous text and colour.
        if(snakeSkins[currIndex].available && snakeSkins[currIndex].purchaseable && !snakeSkins[currIndex].unlocked)
        {
            buttonText.color = new Color(0.28235294117647058823529411764706f, 0.43529411764705882352941176470588f, 0.89019607843137254901960784313725f);
            buttonText.text = "$" + snakeSkins[currIndex].costToPurchase;
        } else if (snakeSkins[currIndex].available && snakeSkins[currIndex].unlockable && !snakeSkins[currIndex].unlocked)
        {
            buttonText.color = new Color(0.33725490196078431372549019607843f, 0.33725490196078431372549019607843f, 0.33725490196078431372549019607843f);
            buttonText.text = "LOCKED";
        } else if(snakeSkins[currIndex].unlocked)
        {
            buttonText.color = new Color(0.2f, 0.68235294117647058823529411764706f, 0.32549019607843137254901960784314f);
            buttonText.text = "PLAY";
        }
    }
    void moveRight()
    {
        currSnake.SetActive(false);
        // Wraps around: with four skins, index 3 moves to 0, and if skin 0 is unavailable the
        // recursive call moves on to 1.
        if (currIndex >= snakeSkins.Length-1){
            currIndex = 0;
        }
        else
        {
            currIndex += 1;
        }
        if (!snakeSkins[currIndex].available)
        {
            moveRight();
            
        }
        // After a recursive skip, these steps run again in each outer call for the same final
        // index, rebuilding that skin's tail again.
        fixPlayButton();
        changeSnakeSkin();
        snakeDescriptionUI.SetActive(true);
        snakeName.text = snakeSkins[currIndex].snakeName + " level " + snakeSkins[currIndex].prestigeLvl;
        snakeDescription.text = snakeSkins[currIndex].descrip;
        // Fades only when the panel is still fully transparent, so only the first browse fades it
        // in and later moves just update the text.
        if (snakeDescriptionUI.GetComponent<SpriteRenderer>().color.a == 0)
        {
            StartCoroutine(FadeSprite(snakeDescriptionUI.GetComponent<SpriteRenderer>(), 1, 0.5f));
            StartCoroutine(FadeText(snakeDescription.GetComponent<Text>(), 1, 1.5f));
            StartCoroutine(FadeText(snakeName.GetComponent<Text>(), 1, 1.5f));
        }


    }

    void moveLeft()
    {
        currSnake.SetActive(false);
        if (currIndex <= 0)
        {
            currIndex = snakeSkins.Length-1;
        }
        else
        {
            currIndex -= 1;
        }
        if (!snakeSkins[currIndex].available)
        {
            moveLeft();
            
        }
        fixPlayButton();
        changeSnakeSkin();
        snakeDescriptionUI.SetActive(true);
        snakeName.text = snakeSkins[currIndex].snakeName + " level " + snakeSkins[currIndex].prestigeLvl;
        snakeDescription.text = snakeSkins[currIndex].descrip;
        if (snakeDescriptionUI.GetComponent<SpriteRenderer>().color.a == 0)
        {
            StartCoroutine(FadeSprite(snakeDescriptionUI.GetComponent<SpriteRenderer>(), 1, 0.5f));
            // The text fades here take 2 seconds, against 1.5 in moveRight.
            StartCoroutine(FadeText(snakeDescription.GetComponent<Text>(), 1, 2f));
            StartCoroutine(FadeText(snakeName.GetComponent<Text>(), 1, 2f));
        }

    }

    /// <summary>
    /// Alpha is lerped from its value at the start toward the target over duration seconds; Color
    /// is a struct, so the edited copy is written back each frame, and Clamp01 makes the last frame
    /// land exactly on the target. Example: from 0 to 1 over 1.5 s, alpha is 0.5 after 0.75 s. A
    /// duration of zero or less leaves the alpha unchanged.
    /// </summary>
    IEnumerator FadeText(Text textToFade, float targetOpacity, float duration)
    {
        Color color = textToFade.color;
        float startOpacity = color.a;
        var t = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            var blend = Mathf.Clamp01(t / duration);
            color.a = Mathf.Lerp(startOpacity, targetOpacity, blend);
            textToFade.color = color;
            yield return null;
        }
    }

    /// <summary>
    /// Same alpha lerp as FadeText, applied to a SpriteRenderer.
    /// </summary>
    IEnumerator FadeSprite(SpriteRenderer spriteToFade, float targetOpacity, float duration)
    {
        Color color = spriteToFade.color;
        float startOpacity = color.a;
        var t = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            var blend = Mathf.Clamp01(t / duration);
            color.a = Mathf.Lerp(startOpacity, targetOpacity, blend);
            spriteToFade.color = color;
            yield return null;
        }
    }
}
