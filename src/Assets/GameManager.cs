/*
 * Keeps both players' scores and the motion stage of every coin, and decides how a finished shot
 * affects the queen and the turn. Coins report stage changes through CoinState into a list indexed
 * by coin number, where the coin scripts use 0 for at rest, 1 for moving and 2 for pocketed. The
 * striker polls AnyCoinMoving after each shot, then calls DoReturnQueen and reads winACoin to
 * decide whether the turn passes. SetScore credits whichever side the striker's isFirstPlayer
 * names and ends the game once every entry is 2.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {

    [SerializeField]
    private GameObject coinSet;
    [SerializeField]
    private GameObject tutorial;

    private Vector3 lastPos;
    private float size;
    private int score1;
    private int score2;
    private Text player1, player2;

    public bool isQueenOnBit;
    public bool isNextToQueen;
    public bool winACoin;
    private bool winAnotherCoin;

    private QueenCoinScript queenScript;

    private bool allCoinStop;
    private List<int> coinCondition;

    GameObject coins;
    StrickerScript stricker;

    Animator gameOverAnimator;

    void Start () {

        // Each game gets a fresh copy of the coin set, and its child count fixes the size of
        // coinCondition below.
        coins = Instantiate(coinSet, Vector3.zero, Quaternion.identity);

        stricker = GameObject.Find("striker").GetComponent<StrickerScript>();
        player1 = GameObject.Find("Player 1").GetComponent<Text>();
        player2 = GameObject.Find("Player 2").GetComponent<Text>();
        queenScript = coins.transform.Find("red_coin").GetComponent<QueenCoinScript>();

        player1.text = "Score : " + score1;
        player2.text = "Score : " + score2;

        // Shows the tutorial a second later unless the stored flag is nonzero. Invoke looks the
        // method up by name, so renaming ShowTutorial silently stops it.
        if (PlayerPrefs.GetInt("isTutorialShown", 0) == 0)
        {
            Invoke("ShowTutorial", 1f);
        }

        coinCondition = new List<int>();

        // One slot per child, all starting at rest. A coin's serialized coinNumber must be below
        // childCount or CoinState throws.
        for (int i = 0;i < coins.transform.childCount;i ++)
        {
            coinCondition.Add(0);
        }

        gameOverAnimator = GameObject.Find("Game Over Panel").GetComponent<Animator>();
    }

    public void ShowTutorial()
    {
        Instantiate(tutorial);
    }

    public void CoinState(int coinNumber, int stage)
    {
        coinCondition[coinNumber] = stage;
    }

    public bool AnyCoinMoving()
    {
        for (int i = 0;i< coinCondition.Count;i++)
        {
            if (coinCondition[i] == 1)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Marks that the current player pocketed something, so the turn is kept. While the queen waits
    /// for cover, the extra flag lets DoReturnQueen award the queen instead of returning it.
    /// </summary>
    public void SetScore(int score)
    {
        winACoin = true;

        if (isQueenOnBit)
        {
            winAnotherCoin = true;
        }

        if (stricker.isFirstPlayer)
        {
            score1 += score;
            player1.text = "Score : " + score1;
        }
        else
        {
            score2 += score;
            player2.text = "Score : " + score2;
        }

        CheckGameOver();
    }

    public void QueenInHole()
    {
        winACoin = true;
        isQueenOnBit = true;
        isNextToQueen = false;
    }

    /// <summary>
    /// Called once per finished shot. Right after the queen is pocketed, isNextToQueen is false, so
    /// the first call only arms it and returns, giving the player one more shot to cover. On the
    /// following call the queen scores 50 if a coin was scored after it went in; otherwise it goes
    /// back to the centre.
    /// </summary>
    public void DoReturnQueen()
    {
        if (!isNextToQueen)
        {
            isNextToQueen = true;
            return;
        }

        if (isQueenOnBit)
        {
            if (!winAnotherCoin)
            {
                queenScript.ReturnQueen();
            }
            else
            {
                queenScript.MoveScore();
            }

            isQueenOnBit = false;
        }

        winAnotherCoin = false;
    }

    /// <summary>
    /// A striker foul costs the current player 10 points, and the score may go below zero.
    /// </summary>
    public void SetFoul()
    {
        if (stricker.isFirstPlayer)
        {
            score1 -= 10;
            player1.text = "Score : " + score1;
        }
        else
        {
            score2 -= 10;
            player2.text = "Score : " + score2;
        }
    }

    /// <summary>
    /// Returns at the first coin not yet pocketed. With every coin at stage 2, the set is removed
    /// and the game over panel fades in; an empty list also counts as game over.
    /// </summary>
    public void CheckGameOver()
    {
        
            for (int i = 0; i < coinCondition.Count; i++)
            {
                if (coinCondition[i] != 2)
                {
                    return;
                }
            }

            Destroy(coins);
            gameOverAnimator.Play("FadeIn");

    }

    public void ExitButtonPressed()
    {
        Application.Quit();
    }

    /// <summary>
    /// The new game starts one second later, after the fade. StartNewGameO is also invoked by name.
    /// </summary>
    public void PlayButtonPressed()
    {
        gameOverAnimator.Play("FadeOut");
        Invoke("StartNewGameO", 1);
    }

    private void StartNewGameO()
    {
        score1 = 0;
        score2 = 0;
        isQueenOnBit = false;
        isNextToQueen = false;
        winACoin = false;
        winAnotherCoin = false;

        // Reusing Start builds a new coin set and a new coinCondition list, so stages from the old
        // game don't carry over.
        Start();
    }
}
