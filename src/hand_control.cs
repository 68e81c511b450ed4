/*
 * Steps a user through a card, menu, keypad and receipt sequence like a cash withdrawal, driven by
 * collisions with tagged objects, and logs one CSV row per frame. The integer start_state holds
 * the current step: OnCollisionEnter moves it forward when a tagged object is touched and swaps
 * the screen texture, while Update animates the card, receipt and bills in the steps that move
 * things and records the row. Every accepted touch sets tactile_condition, which blocks further
 * input until Update has played a sound and 0.5 seconds have passed; that same release advances
 * the password digit counter. On the last step the bills are destroyed and FinishExport writes all
 * buffered rows to result.csv.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Text;

/// <summary>
/// Uses the legacy audio and renderer shortcut properties, so this object needs an AudioSource for
/// the clip to play, and the screen and receipt objects need renderers.
/// </summary>
public class hand_control : MonoBehaviour
{
    private GameObject m1;
    /// <summary>
    /// Read once in Start from the object tagged T2; the first entry of its nodes supplies the
    /// three hand position columns in every row.
    /// </summary>
    private NodesCon m_button;

    /// <summary>
    /// Opened in Start and closed only in FinishExport; rows stay in memory until then, so if step
    /// 11 is never reached nothing is written.
    /// </summary>
    FileStream fs;
    StreamWriter sw;

    /// <summary>
    /// Step values: 0 waits for a card touch, 1 slides the card in, 2 main menu, 3 check or deposit
    /// screen (only cancel leaves it), 4 amount menu, 5 keypad amount, 6 yes/no option, 7
    /// four-digit entry, 8 receipt yes/no, 9 card slides out, 10 bills slide out, 11 finished and
    /// logging stops.
    /// </summary>
    public int start_state;

    /// <summary>
    /// Seconds since start_subtask_stick, which most step changes reset; cancelling from step 3
    /// back to step 2 does not reset it.
    /// </summary>
    public float subtask_play_time;
    public float start_subtask_stick;

    /// <summary>
    /// Seconds since Start; its start mark is never reset.
    /// </summary>
    public float task_totalplay_time;
    public float start_totaltask_stick;

    /// <summary>
    /// Set to 1 or 3 by the fixed amount buttons, 5 by the third one, or 1 to 9 from the keypad; 0
    /// means no amount entered yet in step 5. It also picks the receipt texture and how many bills
    /// move in step 10.
    /// </summary>
    public int withdrawal_money;

    /// <summary>
    /// Set only in step 6, which is reached only for amounts of 5 or more, so it keeps its default
    /// 0 for smaller amounts; in step 10 it picks which group of bills moves.
    /// </summary>
    public int option_choice;

    /// <summary>
    /// 1 makes the receipt get a texture, slide out with the card and be destroyed when the card is
    /// taken; 0 leaves it alone.
    /// </summary>
    public int receipt_choice;

    /// <summary>
    /// Index of the next digit to fill. It is -1 at start and after a cancel; Update adds one each
    /// time a touch's lockout ends in step 7, so the touch that enters step 7 brings it to 0, each
    /// digit raises it by one, and at 4 only Enter is accepted.
    /// </summary>
    public int count_password;

    /// <summary>
    /// The four digit fields are only stored and logged; nothing here compares them to anything.
    /// </summary>
    public int password_1;

    public int password_2;

    public int password_3;

    public int password_4;

    /// <summary>
    /// 1 means the next set tactile_condition should play the sound; 2 means the sound has played
    /// and the 0.5 second wait is running.
    /// </summary>
    public int tactile_stick = 1;

    /// <summary>
    /// Time.time when the lockout sound was played; the release happens more than 0.5 seconds after
    /// it.
    /// </summary>
    public float tactile_condition_ticks;

    public GameObject c_card;

    public GameObject screen;

    public GameObject receipt;

    /// <summary>
    /// money1 to money9 move in step 10 when option_choice is 0, as many of them as the amount;
    /// with option 1, money5_1 moves together with money6 to money9 for amounts above 5.
    /// </summary>
    public GameObject money1;

    public GameObject money2;

    public GameObject money3;

    public GameObject money4;

    public GameObject money5;

    public GameObject money6;

    public GameObject money7;

    public GameObject money8;

    public GameObject money9;

    public GameObject money5_1;

    /// <summary>
    /// Input lockout: while true, every branch of OnCollisionEnter ignores touches; Update clears
    /// it 0.5 seconds after the sound.
    /// </summary>
    public bool tactile_condition;

    public AudioClip instrument;

    public Texture menu_choice;

    public Texture menu_withdrawal;

    public Texture menu_check;

    public Texture menu_deposit;

    public Texture menu_password;

    public Texture menu_five_choice;

    /// <summary>
    /// Shown on entering keypad entry and again after a cancel clears the amount.
    /// </summary>
    public Texture choice_directed_money;

    public Texture choice_money1;

    public Texture choice_money2;

    public Texture choice_money3;

    public Texture choice_money4;

    public Texture choice_money5;

    public Texture choice_money6;

    public Texture choice_money7;

    public Texture choice_money8;

    public Texture choice_money9;

    /// <summary>
    /// password1 to password4 are shown after the first to fourth digit, whatever digit was
    /// pressed.
    /// </summary>
    public Texture password1;

    public Texture password2;

    public Texture password3;

    public Texture password4;

    public Texture menu_receipt;

    public Texture menu_card_receipt;

    public Texture menu_end;

    /// <summary>
    /// Chosen by amount in step 9: 1 gives receipt_1, 3 gives receipt_2, 5 gives receipt_3, and 7
    /// or any other amount gives receipt_4.
    /// </summary>
    public Texture receipt_1;

    public Texture receipt_2;

    public Texture receipt_3;

    public Texture receipt_4;

    public int finish_call = 0;

    /// <summary>
    /// Index of the last recorded row, so -1 means no rows; FinishExport uses it as an inclusive
    /// bound.
    /// </summary>
    public int line = -1;

    /// <summary>
    /// Parallel lists with one entry per logged frame; FinishExport reads index i from all of them,
    /// so they must always be appended together to stay aligned.
    /// </summary>
    private ArrayList line_list = new ArrayList();

    private ArrayList task_num_list = new ArrayList();

    private ArrayList subtask_time_list = new ArrayList();

    private ArrayList totaltask_time_list = new ArrayList();

    private ArrayList money_list = new ArrayList();

    private ArrayList password1_list = new ArrayList();

    private ArrayList password2_list = new ArrayList();

    private ArrayList password3_list = new ArrayList();

    private ArrayList password4_list = new ArrayList();

    private ArrayList option_list = new ArrayList();

    private ArrayList receipt_list = new ArrayList();

    private ArrayList hand_position_x_list = new ArrayList();

    private ArrayList hand_position_y_list = new ArrayList();

    private ArrayList hand_position_z_list = new ArrayList();

    /// <summary>
    /// Found by the name HeadNode in Start; its local position and local Euler angles fill the six
    /// head columns.
    /// </summary>
    private GameObject HEAD_LOG;

    /// <summary>
    /// Head values are stored as strings and hand values as boxed floats; both reach the CSV as the
    /// float's ToString text, which uses the current culture's number format.
    /// </summary>
    private ArrayList HeadLogXList = new ArrayList();
    private ArrayList HeadLogYList = new ArrayList();
    private ArrayList HeadLogZList = new ArrayList();
    private ArrayList HeadLogXRotate = new ArrayList();
    private ArrayList HeadLogYRotate = new ArrayList();
    private ArrayList HeadLogZRotate = new ArrayList();

    /// <summary>
    /// Looks up the tagged and named objects before Update reads them, opens the output file, and
    /// starts both timers at the same moment.
    /// </summary>
    private void Start()
    {
        m1 = GameObject.FindGameObjectWithTag("T2");
        m_button = m1.GetComponent<NodesCon>();
        HEAD_LOG = GameObject.Find("HeadNode");

        // FileMode.Create replaces any existing result.csv; the relative path is resolved against
        // the process's working directory.
        fs = new FileStream("result.csv", FileMode.Create, FileAccess.Write);
        // With Encoding.UTF8 the StreamWriter writes a byte order mark before the header.
        sw = new StreamWriter(fs, Encoding.UTF8);
        // Starts at -1 so that the lockout release on entering step 7 brings it to 0, the first
        // digit.
        count_password = -1;
        tactile_condition = false;

        start_subtask_stick = Time.time;
        start_totaltask_stick = Time.time;
    }

    /// <summary>
    /// Runs each frame in this order: refresh both timers, log a row, animate the card and receipt,
    /// release the input lockout, then animate the bills.
    /// </summary>
    private void Update()
    {
        // Computed before logging so the row carries this frame's times.
        task_totalplay_time = Time.time - start_totaltask_stick;
        subtask_play_time = Time.time - start_subtask_stick;
        // Logging stops at step 11; FinishExport runs in the same collision that sets step 11, so
        // no row is added after the export.
        if (start_state != 11)
        {
            // Incremented before appending, so the first row gets index 0 and line stays equal to
            // the last index.
            line += 1;

            line_list.Add(line);
            task_num_list.Add(start_state);
            subtask_time_list.Add(subtask_play_time);
            totaltask_time_list.Add(task_totalplay_time);
            money_list.Add(withdrawal_money);
            password1_list.Add(password_1);
            password2_list.Add(password_2);
            password3_list.Add(password_3);
            password4_list.Add(password_4);
            option_list.Add(option_choice);
            receipt_list.Add(receipt_choice);
            // Position is read in the local space of the first node, not in world space.
            hand_position_x_list.Add(m_button.nodes[0].transform.localPosition.x);
            hand_position_y_list.Add(m_button.nodes[0].transform.localPosition.y);
            hand_position_z_list.Add(m_button.nodes[0].transform.localPosition.z);
            HeadLogXList.Add(HEAD_LOG.transform.localPosition.x.ToString());
            HeadLogYList.Add(HEAD_LOG.transform.localPosition.y.ToString());
            HeadLogZList.Add(HEAD_LOG.transform.localPosition.z.ToString());
            // localEulerAngles reports degrees in the 0 to 360 range, so a small negative tilt is
            // logged near 360.
            HeadLogXRotate.Add(HEAD_LOG.transform.localEulerAngles.x.ToString());
            HeadLogYRotate.Add(HEAD_LOG.transform.localEulerAngles.y.ToString());
            HeadLogZRotate.Add(HEAD_LOG.transform.localEulerAngles.z.ToString());
        }

        // Step 1 moves the card 0.01 along its local x axis per frame, not scaled by frame time,
        // until its world z reaches -24.5; only then does the main menu appear and step 2 begin.
        // This switch does not set the lockout.
        if (start_state == 1)
        {
            if (c_card.transform.position.z < -24.5)
            {
                c_card.transform.Translate(0.01F, 0, 0);
            }
            else
            {
                screen.gameObject.renderer.material.SetTexture("_MainTex", menu_choice);
                start_subtask_stick = Time.time;
                start_state = 2;
            }
        }

        // Step 9 moves the card back until its world z is no longer above -24.8; when a receipt
        // was chosen, it gets its texture and moves with the card on each of those frames.
        if (start_state == 9)
        {
            if (c_card.transform.position.z > -24.8)
            {
                c_card.transform.Translate(-0.01F, 0, 0);
                if (receipt_choice == 1)
                {
                    // Example: amount 3 from the fixed button gives receipt_2, while amount 2 from
                    // the keypad falls to the final branch and gives receipt_4.
                    if (withdrawal_money == 1)
                    {
                        receipt.gameObject.renderer.material.SetTexture("_MainTex", receipt_1);
                    }
                    else if (withdrawal_money == 3)
                    {
                        receipt.gameObject.renderer.material.SetTexture("_MainTex", receipt_2);
                    }
                    else if (withdrawal_money == 5)
                    {
                        receipt.gameObject.renderer.material.SetTexture("_MainTex", receipt_3);
                    }
                    else if (withdrawal_money == 7)
                    {
                        receipt.gameObject.renderer.material.SetTexture("_MainTex", receipt_4);
                    }
                    else
                    {
                        receipt.gameObject.renderer.material.SetTexture("_MainTex", receipt_4);
                    };
                    // Sits inside the card's distance check, so the receipt moves the same 0.01
                    // per frame and stops when the card stops.
                    receipt.transform.Translate(-0.01F, 0, 0);
                }
            }
        }

        // On the first frame the lockout is set, plays the clip once and stamps the time;
        // switching tactile_stick to 2 keeps the clip from replaying while the flag stays set.
        if (tactile_condition == true)
        {
            if (tactile_stick == 1)
            {
                audio.PlayOneShot(instrument);
                tactile_condition_ticks = Time.time;
                tactile_stick = 2;
            }
        }
        // Releases the lockout once more than 0.5 seconds have passed. Example in step 7: entering
        // it sets the flag, and on release count_password goes from -1 to 0; pressing b_4 stores
        // password_1 = 4 and sets the flag again, and on that release the counter becomes 1, so
        // the next digit fills password_2.
        if (tactile_stick == 2)
        {
            if (Time.time - tactile_condition_ticks > 0.5F)
            {
                // Enter moves to step 8 before its release, so it does not raise the counter;
                // after a cancel the release brings it from -1 back to 0.
                if (start_state == 7)
                {
                    count_password += 1;
                }
                tactile_condition = false;
                tactile_stick = 1;
            }
        }

        // Step 10 moves bills along their local z axis every frame, each later bill slightly
        // faster so the stack fans out, until the lead bill's world z reaches -24.5.
        if (start_state == 10)
        {
            // Option 1: money5_1 always moves, plus money6 to money9 for each amount unit above 5.
            // Example: amount 7 moves money5_1 by 0.01, money6 by 0.012 and money7 by 0.014 per
            // frame, and all stop when money5_1 arrives.
            if (option_choice == 1)
            {
                if (money5_1.transform.position.z > -24.5)
                {
                    money5_1.transform.Translate(0, 0, -0.01F);
                    if (withdrawal_money > 5)
                    {
                        money6.transform.Translate(0, 0, -0.012F);
                    };
                    if (withdrawal_money > 6)
                    {
                        money7.transform.Translate(0, 0, -0.014F);
                    };
                    if (withdrawal_money > 7)
                    {
                        money8.transform.Translate(0, 0, -0.016F);
                    };
                    if (withdrawal_money > 8)
                    {
                        money9.transform.Translate(0, 0, -0.018F);
                    };
                }
            }
            else if (option_choice == 0)
            {
                // Option 0: bills money1 up to money-n move, where n is the amount, at 0.005 plus
                // 0.001 per bill. Example: amount 3 moves money1 by 0.005, money2 by 0.006 and
                // money3 by 0.007, and all stop when money1 arrives.
                if (money1.transform.position.z > -24.5)
                {
                    if (withdrawal_money > 0)
                    {
                        money1.transform.Translate(0, 0, -0.005F);
                    };
                    if (withdrawal_money > 1)
                    {
                        money2.transform.Translate(0, 0, -0.006F);
                    };
                    if (withdrawal_money > 2)
                    {
                        money3.transform.Translate(0, 0, -0.007F);
                    };
                    if (withdrawal_money > 3)
                    {
                        money4.transform.Translate(0, 0, -0.008F);
                    };
                    if (withdrawal_money > 4)
                    {
                        money5.transform.Translate(0, 0, -0.009F);
                    };
                    if (withdrawal_money > 5)
                    {
                        money6.transform.Translate(0, 0, -0.010F);
                    };
                    if (withdrawal_money > 6)
                    {
                        money7.transform.Translate(0, 0, -0.011F);
                    };
                    if (withdrawal_money > 7)
                    {
                        money8.transform.Translate(0, 0, -0.012F);
                    };
                    if (withdrawal_money > 8)
                    {
                        money9.transform.Translate(0, 0, -0.013F);
                    };
                }
            }
        }
    }

    /// <summary>
    /// Writes a header and every recorded row, then closes the file. It is called only on the move
    /// to state 11, which this class never leaves, so the file is written once.
    /// </summary>
    private void FinishExport()
    {
        // Twenty column names, in the same order as the values written in each row below.
        sw.WriteLine("index,task num,subtask time,totaltask time,money,p1,p2,p3,p4,option,receipt,hand x,hand y,hand z,head X,head Y,head Z,head x rotate,head y rotate,head z rotate");
        // The bound is inclusive because line is the last index, not the count.
        for (int i = 0; i <= line; i += 1)
        {
            // Concatenation calls ToString on each stored value; the values are not quoted.
            sw.WriteLine(line_list[i] + "," +task_num_list[i] + "," + subtask_time_list[i] + "," + totaltask_time_list[i] + "," + money_list[i] + "," + password1_list[i] + "," + password2_list[i] + "," + password3_list[i] + "," + password4_list[i] + "," + option_list[i] + "," + receipt_list[i] + "," + hand_position_x_list[i] + "," + hand_position_y_list[i] + "," + hand_position_z_list[i] + "," + HeadLogXList[i] + "," + HeadLogYList[i] + "," + HeadLogZList[i] + ","
                + HeadLogXRotate[i] + "," + HeadLogYRotate[i] + "," + HeadLogZRotate[i]);
        }
        // Flushes, then closes the writer and then the stream; both are unusable afterwards, and
        // only the single move into step 11 calls this method.
        sw.Flush();
        sw.Close();
        fs.Close();
        // Both plays start in the same frame and overlap.
        audio.PlayOneShot(instrument);
        audio.PlayOneShot(instrument);
    }


    /// <summary>
    /// Each block checks the current step and the touched tag. An accepted touch sets
    /// tactile_condition before changing the step, and every later block requires the flag to be
    /// false, so one contact cannot act on the new step too. Example: c_money4 in step 4 moves to
    /// step 5, but the step 5 block then ignores that same contact.
    /// </summary>
    void OnCollisionEnter(Collision coll)
    {
        // A card touch starts the sequence only from step 0; a card touch in step 9 is handled
        // further down.
        if (coll.gameObject.tag == "card")
        {
            if ((start_state == 0) && (tactile_condition == false))
            {
                tactile_condition = true;
                start_subtask_stick = Time.time;
                start_state = 1;
            }
        }
        // Check and deposit both lead to step 3, which only cancel leaves; only withdrawal
        // continues the sequence.
        if (start_state == 2)
        {
            if (tactile_condition == false)
            {
                if (coll.gameObject.tag == "c_withdrawal")
                {
                    screen.gameObject.renderer.material.SetTexture("_MainTex", menu_withdrawal);
                    tactile_condition = true;
                    start_subtask_stick = Time.time;
                    start_state = 4;
                }
                if (coll.gameObject.tag == "c_check")
                {
                    screen.gameObject.renderer.material.SetTexture("_MainTex", menu_check);
                    tactile_condition = true;
                    start_subtask_stick = Time.time;
                    start_state = 3;
                }
                if (coll.gameObject.tag == "c_deposit")
                {
                    screen.gameObject.renderer.material.SetTexture("_MainTex", menu_deposit);
                    tactile_condition = true;
                    start_subtask_stick = Time.time;
                    start_state = 3;
                }
            }
        }

        // Cancel means something different in each step: from 3 it returns to the main menu, in 7
        // it restarts digit entry, and in 5 it clears an entered amount. In any other step it is
        // ignored and plays no sound.
        if (coll.gameObject.tag == "b_cancel")
        {
            if (tactile_condition == false)
            {
                if (start_state == 3)
                {
                    screen.gameObject.renderer.material.SetTexture("_MainTex", menu_choice);
                    tactile_condition = true;
                    start_state = 2;
                }

                // Sets the counter to -1 because the lockout release adds one, so entry restarts
                // at the first digit; earlier digits stay in their fields until overwritten.
                if (start_state == 7)
                {
                    screen.gameObject.renderer.material.SetTexture("_MainTex", menu_password);
                    tactile_condition = true;
                    count_password = -1;
                }

                // With no amount entered a cancel does nothing, not even the sound.
                if (start_state == 5)
                {
                    if (withdrawal_money > 0)
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", choice_directed_money);
                        withdrawal_money = 0;
                        tactile_condition = true;
                    }
                }
            }
        }

        // Fixed choices: the first two set amounts 1 and 3 and go straight to digit entry, the
        // third sets 5 and goes to the option step, and the fourth opens keypad entry without
        // setting an amount. Nothing earlier sets the amount, so it is still 0 there.
        if (start_state == 4)
        {
            if (tactile_condition == false)
            {
                if (coll.gameObject.tag == "c_money1")
                {
                    screen.gameObject.renderer.material.SetTexture("_MainTex", menu_password);
                    tactile_condition = true;
                    withdrawal_money = 1;
                    start_subtask_stick = Time.time;
                    start_state = 7;
                }
                if (coll.gameObject.tag == "c_money2")
                {
                    screen.gameObject.renderer.material.SetTexture("_MainTex", menu_password);
                    tactile_condition = true;
                    withdrawal_money = 3;
                    start_subtask_stick = Time.time;
                    start_state = 7;
                }
                if (coll.gameObject.tag == "c_money3")
                {
                    screen.gameObject.renderer.material.SetTexture("_MainTex", menu_five_choice);
                    tactile_condition = true;
                    withdrawal_money = 5;
                    start_subtask_stick = Time.time;
                    start_state = 6;
                }
                if (coll.gameObject.tag == "c_money4")
                {
                    screen.gameObject.renderer.material.SetTexture("_MainTex", choice_directed_money);
                    tactile_condition = true;
                    start_subtask_stick = Time.time;
                    start_state = 5;
                }
            }
        }

        // A keypad digit is accepted only while the amount is 0, so the amount is a single digit
        // from 1 to 9, and changing it needs a cancel first. b_0 is not handled in this step.
        if (start_state == 5)
        {
            if (tactile_condition == false)
            {

                if (coll.gameObject.tag == "b_1")
                {
                    if (withdrawal_money == 0)
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", choice_money1);
                        tactile_condition = true;
                        withdrawal_money = 1;
                    }
                }
                if (coll.gameObject.tag == "b_2")
                {
                    if (withdrawal_money == 0)
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", choice_money2);
                        tactile_condition = true;
                        withdrawal_money = 2;
                    }
                }
                if (coll.gameObject.tag == "b_3")
                {
                    if (withdrawal_money == 0)
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", choice_money3);
                        tactile_condition = true;
                        withdrawal_money = 3;
                    }
                }
                if (coll.gameObject.tag == "b_4")
                {
                    if (withdrawal_money == 0)
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", choice_money4);
                        tactile_condition = true;
                        withdrawal_money = 4;
                    }
                }
                if (coll.gameObject.tag == "b_5")
                {
                    if (withdrawal_money == 0)
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", choice_money5);
                        tactile_condition = true;
                        withdrawal_money = 5;
                    }
                }
                if (coll.gameObject.tag == "b_6")
                {
                    if (withdrawal_money == 0)
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", choice_money6);
                        tactile_condition = true;
                        withdrawal_money = 6;
                    }
                }
                if (coll.gameObject.tag == "b_7")
                {
                    if (withdrawal_money == 0)
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", choice_money7);
                        tactile_condition = true;
                        withdrawal_money = 7;
                    }
                }
                if (coll.gameObject.tag == "b_8")
                {
                    if (withdrawal_money == 0)
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", choice_money8);
                        tactile_condition = true;
                        withdrawal_money = 8;
                    }
                }
                if (coll.gameObject.tag == "b_9")
                {
                    if (withdrawal_money == 0)
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", choice_money9);
                        tactile_condition = true;
                        withdrawal_money = 9;
                    }
                }

                // Enter with amount 1 to 4 goes to digit entry, and with 5 to 9 to the option
                // step; with no amount it is ignored. Example: b_7 then Enter leads to step 6.
                if (coll.gameObject.tag == "b_Enter")
                {
                    if (withdrawal_money < 5)
                    {
                        if (withdrawal_money > 0)
                        {
                            screen.gameObject.renderer.material.SetTexture("_MainTex", menu_password);
                            tactile_condition = true;
                            start_subtask_stick = Time.time;
                            start_state = 7;
                        }
                    }
                    else if (withdrawal_money >= 5)
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", menu_five_choice);
                        tactile_condition = true;
                        start_subtask_stick = Time.time;
                        start_state = 6;
                    }
                }
            }
        }

        if (start_state == 6)
        {
            if (tactile_condition == false)
            {

                // Either answer leads to digit entry; only the stored option differs.
                if (coll.gameObject.tag == "c_option_yes")
                {
                    screen.gameObject.renderer.material.SetTexture("_MainTex", menu_password);
                    option_choice = 1;
                    tactile_condition = true;
                    start_subtask_stick = Time.time;
                    start_state = 7;
                }
                if (coll.gameObject.tag == "c_option_no")
                {
                    screen.gameObject.renderer.material.SetTexture("_MainTex", menu_password);
                    option_choice = 0;
                    tactile_condition = true;
                    start_subtask_stick = Time.time;
                    start_state = 7;
                }
            }
        }

        // count_password selects which digit field a keypad touch fills, and b_0 counts here.
        // While the counter is still -1, before the entry lockout ends, no branch matches.
        if (start_state == 7)
        {
            if (tactile_condition == false)
            {
                if (count_password == 0)
                {
                    if (coll.gameObject.tag == "b_1")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password1);
                        password_1 = 1;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_2")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password1);
                        password_1 = 2;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_3")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password1);
                        password_1 = 3;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_4")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password1);
                        password_1 = 4;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_5")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password1);
                        password_1 = 5;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_6")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password1);
                        password_1 = 6;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_7")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password1);
                        password_1 = 7;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_8")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password1);
                        password_1 = 8;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_9")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password1);
                        password_1 = 9;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_0")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password1);
                        password_1 = 0;
                        tactile_condition = true;
                    }
                };

                if (count_password == 1)
                {
                    if (coll.gameObject.tag == "b_1")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password2);
                        password_2 = 1;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_2")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password2);
                        password_2 = 2;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_3")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password2);
                        password_2 = 3;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_4")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password2);
                        password_2 = 4;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_5")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password2);
                        password_2 = 5;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_6")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password2);
                        password_2 = 6;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_7")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password2);
                        password_2 = 7;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_8")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password2);
                        password_2 = 8;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_9")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password2);
                        password_2 = 9;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_0")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password2);
                        password_2 = 0;
                        tactile_condition = true;
                    }
                }

                if (count_password == 2)
                {
                    if (coll.gameObject.tag == "b_1")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password3);
                        password_3 = 1;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_2")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password3);
                        password_3 = 2;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_3")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password3);
                        password_3 = 3;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_4")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password3);
                        password_3 = 4;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_5")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password3);
                        password_3 = 5;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_6")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password3);
                        password_3 = 6;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_7")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password3);
                        password_3 = 7;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_8")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password3);
                        password_3 = 8;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_9")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password3);
                        password_3 = 9;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_0")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password3);
                        password_3 = 0;
                        tactile_condition = true;
                    }
                }

                if (count_password == 3)
                {
                    if (coll.gameObject.tag == "b_1")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password4);
                        password_4 = 1;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_2")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password4);
                        password_4 = 2;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_3")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password4);
                        password_4 = 3;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_4")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password4);
                        password_4 = 4;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_5")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password4);
                        password_4 = 5;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_6")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password4);
                        password_4 = 6;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_7")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password4);
                        password_4 = 7;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_8")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password4);
                        password_4 = 8;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_9")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password4);
                        password_4 = 9;
                        tactile_condition = true;
                    }
                    if (coll.gameObject.tag == "b_0")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", password4);
                        password_4 = 0;
                        tactile_condition = true;
                    };
                }

                // Enter works only after four digits; further digit touches at this point are
                // ignored, and an early Enter is ignored too.
                if (count_password == 4)
                {
                    if (coll.gameObject.tag == "b_Enter")
                    {
                        screen.gameObject.renderer.material.SetTexture("_MainTex", menu_receipt);
                        tactile_condition = true;
                        start_subtask_stick = Time.time;
                        start_state = 8;
                    }
                }
            }
        }

        // Reuses the same yes and no tags as the option step; both answers show the same screen
        // and go to step 9, differing only in receipt_choice.
        if (start_state == 8)
        {
            if (tactile_condition == false)
            {
                if (coll.gameObject.tag == "c_option_yes")
                {
                    screen.gameObject.renderer.material.SetTexture("_MainTex", menu_card_receipt);
                    receipt_choice = 1;
                    tactile_condition = true;
                    start_subtask_stick = Time.time;
                    start_state = 9;
                }
                if (coll.gameObject.tag == "c_option_no")
                {
                    screen.gameObject.renderer.material.SetTexture("_MainTex", menu_card_receipt);
                    receipt_choice = 0;
                    tactile_condition = true;
                    start_subtask_stick = Time.time;
                    start_state = 9;
                }
            }
        }

        // The card can be taken in step 9 even while it is still sliding out; the receipt is
        // destroyed with it only if one was requested.
        if (coll.gameObject.tag == "card")
        {
            if (start_state == 9)
            {
                if (tactile_condition == false)
                {
                    Destroy(c_card);
                    screen.gameObject.renderer.material.SetTexture("_MainTex", menu_end);
                    tactile_condition = true;
                    if (receipt_choice == 1)
                    {
                        Destroy(receipt);
                    }
                    start_subtask_stick = Time.time;
                    start_state = 10;
                }
            }
        }


        // Touching an object tagged money1 in step 10 destroys every bill object, including ones
        // that never moved, ends the sequence at step 11 and writes the log in the same call.
        if (coll.gameObject.tag == "money1")
        {
            if (start_state == 10)
            {
                if (tactile_condition == false)
                {
                    Destroy(money1);
                    Destroy(money2);
                    Destroy(money3);
                    Destroy(money4);
                    Destroy(money5);
                    Destroy(money6);
                    Destroy(money7);
                    Destroy(money8);
                    Destroy(money9);
                    Destroy(money5_1);
                    tactile_condition = true;
                    start_subtask_stick = Time.time;
                    start_state = 11;
                    FinishExport();
                }
            }
        }
    }
}
