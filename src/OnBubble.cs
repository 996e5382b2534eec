/*
 * Runs a chat bubble made of three child widgets through fade-in, hold, fade-out and hidden
 * states. ShowDlgTxt sets the text, sizes the bubble, places its pointer and starts the fade-in,
 * and Update then advances the states frame by frame.
 */
using UnityEngine;

public class OnBubble : MonoBehaviour 
{
    UISlicedSprite spriteChat;
    UISprite spriteChatAnchor;
    UILabel labelChat;

    BubbleState bubbleState;
    const float POSITIONAHCHORSELF1 = -23.74f;
    const float POSITIONAHCHORSELF2 = -40.69f;
    const float POSITIONANCHOR1 = -26.65f;
    const float POSITIONANCHOR2 = -39.3f;

    /// <summary>
    /// Counts the remaining hold time in seconds while the bubble is in the Showing state.
    /// </summary>
    float timer;

    const float SHOWTIME = 5;

	// Use this for initialization
	void Awake ()
    {
        spriteChatAnchor = gameObject.transform.FindChild("SpriteChatAnchor").gameObject.GetComponent<UISprite>();
        spriteChat = gameObject.transform.FindChild("SpriteChat").gameObject.GetComponent<UISlicedSprite>();
        labelChat = gameObject.transform.FindChild("LabelChat").gameObject.GetComponent<UILabel>();

        bubbleState = BubbleState.Disable;
	}

    void Start()
    {
        timer = 0;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // SHOWTIME is also the fade-in rate. Alpha gains 5 per second, so full opacity takes about
        // 0.2 s, after which the bubble holds for 5 s.
        if (bubbleState == BubbleState.ComeingUp)
        {
            spriteChat.alpha += Time.deltaTime*SHOWTIME;
            spriteChatAnchor.alpha += Time.deltaTime*SHOWTIME;
            labelChat.alpha += Time.deltaTime*SHOWTIME;
            if (spriteChat.alpha >= 1)
            {
                bubbleState = BubbleState.Showing;
                timer = SHOWTIME;
            }
        }
        else if (bubbleState == BubbleState.Showing)
        {
            if (timer > 0)
            {
                timer -= Time.deltaTime;
            }
            else
            {
                bubbleState = BubbleState.Hiding;
            }
        }
        else if (bubbleState == BubbleState.Hiding)
        {
            // Fade-out runs at 1 per second, so it takes about 1 s from full opacity. Once
            // spriteChat reaches 0, all three children are deactivated.
            spriteChat.alpha -= Time.deltaTime;
            labelChat.alpha -= Time.deltaTime;
            spriteChatAnchor.alpha -= Time.deltaTime;           
            if (spriteChat.color.a <= 0)
            {
                spriteChatAnchor.gameObject.SetActive(false);
                spriteChat.gameObject.SetActive(false);
                labelChat.gameObject.SetActive(false);
                bubbleState = BubbleState.Disable;
            }

        }
	}

    /// <summary>
    /// The fade restarts from alpha 0 even if a bubble is already showing.
    /// </summary>
    public void ShowDlgTxt(string dlgTxt)
    {
        spriteChatAnchor.gameObject.SetActive(true);
        spriteChat.gameObject.SetActive(true);
        labelChat.gameObject.SetActive(true);

        spriteChat.alpha = 0;
        spriteChatAnchor.alpha = 0;
        labelChat.alpha = 0;

        labelChat.text = dlgTxt;

        // Width grows by 23.3 per character up to 233. Two characters or fewer give the minimum of
        // 46.6, and 5 characters give 116.5. Ten or more give 233, with height 40 times
        // relativeSize.y, so 2 gives 80.
        if (labelChat.text.Length <= 2)
            spriteChat.gameObject.transform.localScale = new Vector3(46.6f, 40, 0);
        else if (labelChat.text.Length >= 10)
            spriteChat.gameObject.transform.localScale = new Vector3(233f, labelChat.relativeSize.y * 40f, 0);
        else
            spriteChat.gameObject.transform.localScale = new Vector3(labelChat.text.Length * 23.3f, 40, 0);

        // The pointer drops for each extra line. For BubbleChat0, a relativeSize.y of 2 gives
        // -23.74 - 16.95 = -40.69, which equals POSITIONAHCHORSELF2. For other bubbles it gives
        // -26.65 - 12.65 = -39.3, which equals POSITIONANCHOR2.
        if (gameObject.name == "BubbleChat0")
        {
            spriteChatAnchor.gameObject.transform.localPosition = new Vector3(spriteChatAnchor.gameObject.transform.localPosition.x,
                POSITIONAHCHORSELF1 + (labelChat.relativeSize.y - 1) * -16.95f, 0);
        }
        else
        {
            spriteChatAnchor.gameObject.transform.localPosition = new Vector3(spriteChatAnchor.gameObject.transform.localPosition.x,
                POSITIONANCHOR1 + (labelChat.relativeSize.y - 1) * -12.65f, 0);
        }

        bubbleState = BubbleState.ComeingUp;
    }
}
