/*
 * Drives the player through trigger collisions: landings, star pickups, life loss and regain, and
 * deaths, with each landing locking input for one second until canClickFun runs. canClickFun
 * re-enables input, may start the lazer_down sweep, updates fill_bar_script flags and calls
 * changePosition, which moves the star and life pickup and applies the current lazer case.
 * change_case counts stars, and global_int, advanced on qualifying landings, selects case1 (lazer
 * follows the star), case2 (lazer2 loops down and up with DOTween) or case3 (lazer3 jumps above or
 * below the star). Every death plays an animation and a sound, then grab requests a screenshot at
 * 0.4 s and dieFunc records the high score and opens GUI_script's end screen at 0.7 s.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;
using DG.Tweening;
using AppAdvisory.SharingSystem;

public class c_jump : MonoBehaviour {

    /// <summary>
    /// Set in Awake; GUI_script's pause and unpause write can_click through it.
    /// </summary>
    public static c_jump ins;
    /// <summary>
    /// Cleared on every landing and by pause; set again by canClickFun and by unpause.
    /// </summary>
    public bool can_click;
    public bool player_died;
    public bool first_star;
    /// <summary>
    /// Set by a star pickup and cleared in canClickFun; a landing while it is false costs a life.
    /// </summary>
    public bool touched_star;

    public GameObject lazer,lazer2,lazer3, lazer_down;
    public GameObject star;
    public float starPos;
    public bool show_lazer;

    public GameObject[] lives;
    public GameObject life_back;
    /// <summary>
    /// Landings without a star, kept in 0..2 and used as an index into lives.
    /// </summary>
    public int touched_ground_count;
    /// <summary>
    /// Total stars this run; it gates the lazer_down sweep (above 9) and global_int's advances.
    /// </summary>
    public int change_case;

    public bool case1_bool, case2_bool, two,case3_bool;
    public bool down_true;

    private int ran_down;
    /// <summary>
    /// Cycles through 1, 2 and 3, and is reset to 0 in the same landing that selects case 3.
    /// </summary>
    public int global_int;

    void Awake()
    {
        ins = this;

        // The mute flag is read once per scene load; pausing AudioListener silences all audio in
        // the scene.
        if (PlayerPrefsX.GetBool("mute"))
            AudioListener.pause = true;
        else
            AudioListener.pause = false;
    }

    public void canClickFun()
    {  
        can_click = true;
        touched_star = false;
        // The int overload gives 3..14, so once change_case passes 9, the values 7 and 6 each
        // launch a sweep one time in twelve.
        ran_down = Random.Range(3, 15);

        if(change_case > 9 && ran_down == 7)
        {
            lazer_down.gameObject.GetComponent<SpriteRenderer>().flipX = false;
            // Starts at x 12 and crosses to x -12 over 11 to 14 whole seconds; the other branch
            // mirrors this with flipX true.
            lazer_down.transform.position = new Vector2(12, -7.4f);
            lazer_down.transform.DOMove(new Vector2(-12, -7.4f), Random.Range(11,15));

        }
        else if(change_case > 9 && ran_down == 6)
        {
            lazer_down.gameObject.GetComponent<SpriteRenderer>().flipX = true;
            lazer_down.transform.position = new Vector2(-12, -7.4f);
            lazer_down.transform.DOMove(new Vector2(12,-7.4f), Random.Range(11,15));
        }

        // After a forward fill all three flags are cleared; after a backward fill, fill_complete
        // is set true instead.
        if (fill_bar_script.ins.forward_fill)
        {
            fill_bar_script.ins.fill_complete = fill_bar_script.ins.stop_fill = fill_bar_script.ins.forward_fill = false;
        }
        else if(fill_bar_script.ins.backward_fill)
        {
            fill_bar_script.ins.fill_complete = true;
            fill_bar_script.ins.stop_fill = fill_bar_script.ins.backward_fill = false;
        }
        changePosition();
    }

    void OnTriggerEnter2D(Collider2D coll)
    {  
        //ground
        if (coll.name == "base")
        {
            // The first two misses reveal lives[0] and then lives[1], raising the count to 2; a
            // third miss shows lives[2] and kills the player.
            if (!touched_star)
            {
                if (touched_ground_count < 2)
                {
                    lives[touched_ground_count].gameObject.SetActive(true);
                    touched_ground_count++;
                }
                else
                {
                    lives[2].gameObject.SetActive(true);
                    player_died = true;
                    obsDie3cross();
                }
            }

            // Advances only on a landing after a star, when change_case is 2 or a multiple of 5
            // (5, 10, 15); 0 passes the modulo test but fails the >= 1 check.
            if (change_case % 5 == 0 || change_case == 2)
            {
                if (touched_star && change_case >= 1)
                {
                    global_int++;
                }
            }


            if(global_int == 1)
            {
                case1_bool = true;
                case2_bool = false;
                case3_bool = false;
            }
            else if(global_int == 2)
            {
                case1_bool= false;
                case2_bool = true;
                case3_bool = false;

                // two makes case2 start the lazer2 loop once per cycle; case3 clears two and
                // down_true.
                if (case2_bool && !two)
                {
                    case2();
                    two = true;
                }
            }
            else if(global_int == 3)
            {
                case1_bool = false;
                case2_bool = false;
                case3_bool = true;
                // After the reset, case3_bool stays true until the next qualifying landing sets
                // global_int to 1.
                global_int = 0;
            }

            //normal jumping
            if (!player_died)
            {
                gameObject.GetComponent<Animator>().SetBool("r_i", true);
                gameObject.GetComponent<Animator>().SetBool("i_r", false);
                gameObject.GetComponent<Animator>().SetBool("f_i", false);
                gameObject.GetComponent<Animator>().SetBool("r_f", false);
                gameObject.GetComponent<Animator>().SetBool("r_c", false);
            }

            can_click = false;
            // Invoke calls the method by its string name, so canClickFun must keep this exact
            // name.
            Invoke("canClickFun", 1f);
        }

        //star
        if (coll.tag == "star")
        {
            GUI_script.ins.starIncrement();
            touched_star = true;
            change_case++;

            GUI_script.ins.source.PlayOneShot(GUI_script.ins.s_star,0.4f);

            // Disables the scene's star collider so one star is counted once; changePosition
            // enables it again.
            star.GetComponent<BoxCollider2D>().enabled = false;
            coll.gameObject.GetComponent<Animator>().SetBool("collect", true);
        }

        //enemy_lazer
        if (coll.name.Contains("lazer"))
        {
            // Any collider whose name contains "lazer", including lazer2, lazer3 and lazer_down,
            // kills at once.
            player_died = true;
            obsDieLazer();
        }

        //moving enemy down
        if (coll.name == "enemy_down")
        {
            player_died = true;
            coll.gameObject.GetComponent<Animator>().SetBool("grabb", true);

            // Uses the same 0.4 s screenshot and 0.7 s end-screen timing as the other deaths.
            Invoke("grab", 0.4f);
            Invoke("dieFunc", 0.7f);

            gameObject.SetActive(false);
        }

        //life back
        if (coll.name == "life_back")
        {
            // A pickup only restores a life that was lost; the count is lowered first, so a count
            // of 2 hides lives[1].
            if (touched_ground_count > 0)
            {
                GUI_script.ins.source.PlayOneShot(GUI_script.ins.s_life, 0.4f);
                touched_ground_count--;
                lives[touched_ground_count].gameObject.SetActive(false);
                life_back.GetComponent<Animator>().SetBool("take", true);
                life_back.GetComponent<BoxCollider2D>().enabled = false;
            }
        }
    }

    void obsDie3cross()
    {
        gameObject.GetComponent<Animator>().SetBool("r_c", true);
        gameObject.GetComponent<Animator>().SetBool("r_f", false);
        gameObject.GetComponent<Animator>().SetBool("i_r", false);
        gameObject.GetComponent<Animator>().SetBool("f_i", false);
        gameObject.GetComponent<Animator>().SetBool("r_i", false);
        GUI_script.ins.source.PlayOneShot(GUI_script.ins.s_die, 0.4f);
        // The screenshot is requested before dieFunc opens the end screen.
        Invoke("grab", 0.4f);
        Invoke("dieFunc", 0.7f);
    }

    void obsDieLazer()
    {
        gameObject.GetComponent<Animator>().SetBool("r_f", true);
        gameObject.GetComponent<Animator>().SetBool("r_c", false);
        gameObject.GetComponent<Animator>().SetBool("i_r", false);
        gameObject.GetComponent<Animator>().SetBool("f_i", false);
        gameObject.GetComponent<Animator>().SetBool("r_i", false);
        GUI_script.ins.source.PlayOneShot(GUI_script.ins.s_die, 0.4f);
        Invoke("grab", 0.4f);
        Invoke("dieFunc", 0.7f);
    }

    //screenShot taking from C#
    public void grab()
    {
        VSSHARE.OnScreenshotTaken += test;
        VSSHARE.DOTakeScreenShot();
    }


    public void dieFunc()
    {
        // GetInt returns 0 when the key is absent, so a first run ending with 1 star sets a new
        // high score.
        int high_score = PlayerPrefs.GetInt("highScore");
       
        // A tie with the stored score takes the else branch and does not count as a new high
        // score.
        if (GUI_script.ins.current_stars > high_score && GUI_script.ins.current_stars > 0)
        {
            GUI_script.ins.es_highScoreText.GetComponent<Animator>().enabled = true;
            PlayerPrefs.SetInt("highScore", GUI_script.ins.current_stars);
            GUI_script.ins.es_highScoreText.text = "New  high  score : " + PlayerPrefs.GetInt("highScore");


            Analytics.CustomEvent("highScore_changed", new Dictionary<string, object>
                {
                    { "newHighScore", PlayerPrefs.GetInt("highScore")}
                });
            
        }
        else
        {
            GUI_script.ins.es_highScoreText.GetComponent<Animator>().enabled = false;
            GUI_script.ins.es_highScoreText.text = "high  score : " + PlayerPrefs.GetInt("highScore");
        }

        // endScreen also asks for an ad before showing the panel.
        GUI_script.ins.endScreen();
    }

    public void test(Texture2D tex)
    {
        VSSHARE.OnScreenshotTaken -= test;
        VSSHARE.DOOpenScreenshotButton();
        Debug.Log("taken");
    }

    void changePosition()
    {
        // Runs only once, at exactly one star: lazer appears and slides to y 8.5 over 2 s.
        if (!show_lazer && GUI_script.ins.current_stars == 1)
        {
            lazer.gameObject.SetActive(true);
            lazer.transform.DOMove(new Vector2(0, 8.5f), 2f);
            show_lazer = true;
        }

        if (!player_died)
        {
            if (!first_star)
            {
                star.gameObject.SetActive(true);
                first_star = true;
            }
            else
            {
                // The int overload gives a whole-number height from -1 to 6.
                star.gameObject.transform.position = new Vector2(0, Random.Range(-1, 7));
            }
            // The life pickup always sits 1.6 units above the star, even while it is hidden.
            life_back.gameObject.transform.position = new Vector2(0, star.transform.position.y + 1.6f);
        }

        int _ranNumLifeGen = Random.Range(1, 8);
        // The pickup appears only in case 2 or 3, after a life was lost, and on a roll of 3 from
        // 1..7 (one chance in seven).
        if ((case2_bool || case3_bool) && _ranNumLifeGen == 3  && touched_ground_count > 0)
        {
            life_back.gameObject.SetActive(true);
        }
        else
        {
            life_back.gameObject.SetActive(false);
        }
        
        star.gameObject.GetComponent<Animator>().SetBool("collect", false);

        if (life_back.gameObject.activeSelf)
        {
            life_back.GetComponent<Animator>().SetBool("take", false);
        }

        star.GetComponent<BoxCollider2D>().enabled = true;
        life_back.GetComponent<BoxCollider2D>().enabled = true;

        // case1 uses this as the lazer's target: 3 units above the star.
        starPos = star.transform.position.y + 3;

        if (case1_bool)
        {
            case1();
        }
        if(case3_bool)
        {
            case3();
        }
    }

    void case1()
    {
        lazer.gameObject.SetActive(true);
        lazer2.gameObject.SetActive(false);
        lazer3.gameObject.SetActive(false);
        // The lazer moves to x 0 at the star height plus 3, over one second.
        lazer.transform.DOMove(new Vector2(0, starPos), 1f);
    }

    void case2()
    {
        // lazer2 takes over from wherever lazer currently is.
        lazer2.transform.position = lazer.transform.position;
        if (!lazer2.gameObject.activeSelf)
        { 
            lazer2.gameObject.SetActive(true);
        }
        lazer.gameObject.SetActive(false);
        lazer3.gameObject.SetActive(false);

        // down_true stops a second DOTween chain from starting while one is running.
        if (!down_true)
        {
            down_true = true;
            lazer2_moveDown();
        }
    }

    void lazer2_moveDown()
    {
        // Each loop moves down to y -2 over 4 or 5 s, then up to y 8.5 over 2 or 3 s, then calls
        // takPause.
        lazer2.transform.DOMove(new Vector2(0, -2f), Random.Range(4,6)).OnComplete(lazer2_moveUp);
    }

    void lazer2_moveUp()
    {
        lazer2.transform.DOMove(new Vector2(0, 8.5f), Random.Range(2,4)).OnComplete(takPause);
    }

    void takPause()
    {
        // The loop continues only while lazer2 is the only active lazer; Random.Range(1,2) with
        // ints is always 1, so the pause is one second.
        if (lazer2.gameObject.activeSelf && !lazer.gameObject.activeSelf && !lazer3.gameObject.activeSelf)
        {
            Invoke("lazer2_moveDown", Random.Range(1,2));
        }
    }

    void case3()
    {
        lazer.gameObject.SetActive(false);
        if (!lazer3.gameObject.activeSelf)
        {
            lazer3.gameObject.SetActive(true);
            lazer3.transform.position = lazer2.transform.position;
        }

        lazer2.gameObject.SetActive(false);
        // Clearing both flags lets the next cycle's case2 start the loop again.
        two = down_true = false;

        // The roll is 0..2: a 1 (one in three) puts lazer3 3 units below the star with "one";
        // otherwise it goes 3 units above with "two".
        int _ranNum = Random.Range(0, 3);
        if(_ranNum == 1)
        {
            lazer3.gameObject.GetComponent<Animator>().SetBool("one", true);
            lazer3.gameObject.GetComponent<Animator>().SetBool("two", false);
            lazer3.transform.DOMove(new Vector2(1.4f, star.transform.position.y - 3f), 1f);
            
        }
        else
        {
            lazer3.gameObject.GetComponent<Animator>().SetBool("two", true);
            lazer3.gameObject.GetComponent<Animator>().SetBool("one", false);
            lazer3.transform.DOMove(new Vector2(1.4f, star.transform.position.y + 3f), 1f);
        }
        // This reads lazer3's position before its tween moves it, so a later case1 starts lazer
        // from that height.
        lazer.transform.position = new Vector2(0, lazer3.transform.position.y);
    }
}
