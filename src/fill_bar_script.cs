using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The jump meter on the bar's Image: it fills and empties the bar, and a tap while c_jump allows
/// it jumps the player by the filled part of jump_height. c_jump.canClickFun resets its flags.
/// </summary>
public class fill_bar_script : MonoBehaviour {

    public static fill_bar_script ins;
    public bool forward_fill, backward_fill, fill_complete, stop_fill;
    // Bar per second, and world units at a full bar.
    public float fill_speed, jump_height;

    private Image bar;

    void Awake()
    {
        ins = this;
        bar = GetComponent<Image>();
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0) && c_jump.ins.can_click && !c_jump.ins.player_died)
        {
            jump();
        }

        if (stop_fill)
            return;

        if (!fill_complete)
        {
            forward_fill = true;
            backward_fill = false;
            bar.fillAmount += fill_speed * Time.deltaTime;
            if (bar.fillAmount >= 1)
                fill_complete = true;
        }
        else
        {
            backward_fill = true;
            forward_fill = false;
            bar.fillAmount -= fill_speed * Time.deltaTime;
            if (bar.fillAmount <= 0)
                fill_complete = false;
        }
    }

    void jump()
    {
        stop_fill = true;
        c_jump.ins.can_click = false;
        GUI_script.ins.source.PlayOneShot(GUI_script.ins.s_jump, 0.4f);
        c_jump.ins.GetComponent<Animator>().SetBool("i_r", true);
        c_jump.ins.GetComponent<Animator>().SetBool("r_i", false);

        // Up over 0.5 s, then back down to where the jump started.
        Transform player = c_jump.ins.transform;
        Vector3 start = player.position;
        player.DOMove(new Vector2(start.x, start.y + bar.fillAmount * jump_height), 0.5f).OnComplete(() => player.DOMove(start, 0.5f));
    }
}
