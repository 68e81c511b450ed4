/*
 * Tests of hand_control run against the example's CashMachineScene. Each test builds its own scene
 * and sends console output to a StringWriter, so the sounds played can be counted. It then touches
 * tags at rising seconds on its own clock. Finally it checks the state number, the screen texture,
 * the z positions of objects, hand_control's fields and result.csv. Touches from the helper come a
 * whole second apart, well past the half-second gap that the lockout test probes with direct
 * scene.Touch calls.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The UnityEngine stand-in keeps one scene and one clock: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives hand_control through the example's own scene, frame loop and touches, one new scene a
/// test, reading what the player would see: the state, the screen, the objects and result.csv.
/// </summary>
public class HandControlTests
{
    /// <summary>
    /// Field initializers run before the constructor body, so the scene and its Start call exist
    /// before output is redirected. CashMachineScene's constructor destroys whatever the previous
    /// test left in the scene.
    /// </summary>
    readonly CashMachineScene scene = new CashMachineScene();
    readonly StringWriter speaker = new StringWriter();
    /// <summary>
    /// Seconds of the latest touch or wait, starting at 0. Tests may set it directly to keep the
    /// helper touches in step with earlier direct touches.
    /// </summary>
    float clock;

    public HandControlTests()
    {
        // Only lines printed after this call reach speaker, so anything Start prints is not
        // counted by Sounds.
        Console.SetOut(speaker);
    }

    /// <summary>Touches each of the space-separated tags, one second after the touch before.</summary>
    void Touch(string tags)
    {
        // Tags must be separated by single spaces. A doubled space yields an empty tag, which no
        // object carries, and the assertion below then fails.
        foreach (string tag in tags.Split(' '))
        {
            clock += 1;
            // An unknown tag fails the test here, whereas Main only prints that it skipped it.
            Assert.NotNull(scene.Touch(clock, tag));
        }
    }

    /// <summary>
    /// Runs every frame that starts before the new clock value, without touching anything.
    /// </summary>
    void Wait(float seconds)
    {
        clock += seconds;
        scene.RunUntil(clock);
    }

    (int, string) State()
    {
        // Returning state and screen as one tuple lets a single Assert.Equal check both together.
        return (scene.control.start_state, scene.ScreenTexture());
    }

    float Z(string name)
    {
        // Throws when the object has been destroyed, so tests that expect removal call
        // GameObject.Find and assert null instead.
        return GameObject.Find(name).transform.position.z;
    }

    int Sounds()
    {
        // AudioSource.PlayOneShot prints one such line for each play of the clip named instrument.
        return speaker.ToString().Split('\n').Count(line => line == "sound: instrument");
    }

    [Fact]
    public void SampleWithdrawalThroughTheStartEndsInState11AndWritesResult()
    {
        // The README's sample: a whole withdrawal, the notes taken at 11 s.
        Console.SetIn(new StreamReader("withdrawal.txt"));
        // Main replays withdrawal.txt and prints the final state after running one more second
        // past the last touch.
        CashMachineScene.Main();
        Assert.Contains("state 11", speaker.ToString().Split('\n'));
        // One header row is followed by one row per frame.
        string[] rows = File.ReadAllLines("result.csv");
        Assert.StartsWith("index,task num,", rows[0]);
        // The frames at 0 to 659/60 s ran before the notes were taken at 11 s.
        Assert.Equal(11 * 60, rows.Length - 1);
    }

    [Fact]
    public void CardIsDrawnInBeforeTheMenuShows()
    {
        // The card touch lands at clock 1, on c_card, which carries the tag card.
        Touch("card");
        Wait(0.4F);
        Assert.Equal((1, "(blank)"), State());
        // Starting from -24.8, the card has moved toward +z but is not yet fully in, and the menu
        // is still blank.
        Assert.InRange(Z("c_card"), -24.6F, -24.52F);
        Wait(0.2F);
        Assert.Equal((2, "menu_choice"), State());
        Assert.InRange(Z("c_card"), -24.5F, -24.49F);
    }

    [Fact]
    public void CheckAndDepositShowTheirScreensAndCancelReturnsToTheMenu()
    {
        // Card at 1 s, check at 2 s.
        Touch("card c_check");
        Assert.Equal((3, "menu_check"), State());
        Touch("b_cancel");
        Assert.Equal((2, "menu_choice"), State());
        Touch("c_deposit");
        Assert.Equal((3, "menu_deposit"), State());
    }

    [Theory]
    [InlineData("c_money1", 1, 7, "menu_password")]
    [InlineData("c_money2", 3, 7, "menu_password")]
    [InlineData("c_money3", 5, 6, "menu_five_choice")]
    public void FixedAmountGoesToCodeEntryOrTheOptionQuestion(string button, int amount, int state, string screen)
    {
        // Each withdrawal test passes through state 4 and the withdrawal menu first.
        Touch("card c_withdrawal");
        Assert.Equal((4, "menu_withdrawal"), State());
        Touch(button);
        Assert.Equal(amount, scene.control.withdrawal_money);
        Assert.Equal((state, screen), State());
    }

    [Fact]
    public void TypedAmountTakesOneDigitUntilCancelledAndEnterNeedsOne()
    {
        Touch("card c_withdrawal c_money4 b_Enter");
        Assert.Equal((5, "choice_directed_money"), State());
        Touch("b_3 b_7");
        Assert.Equal(3, scene.control.withdrawal_money);
        Assert.Equal((5, "choice_money3"), State());
        Touch("b_cancel");
        Assert.Equal(0, scene.control.withdrawal_money);
        Assert.Equal((5, "choice_directed_money"), State());
        Touch("b_4 b_Enter");
        Assert.Equal(4, scene.control.withdrawal_money);
        Assert.Equal((7, "menu_password"), State());
    }

    [Fact]
    public void TypedAmountOfFiveOrMoreAsksTheOptionQuestion()
    {
        Touch("card c_withdrawal c_money4 b_5 b_Enter");
        Assert.Equal(5, scene.control.withdrawal_money);
        Assert.Equal((6, "menu_five_choice"), State());
    }

    [Theory]
    [InlineData("c_option_yes", 1)]
    [InlineData("c_option_no", 0)]
    public void NotesOptionIsSetBeforeCodeEntry(string button, int option)
    {
        // Starts from the opposite value, so the assertion shows that the touch set the option.
        scene.control.option_choice = 1 - option;
        Touch("card c_withdrawal c_money3 " + button);
        Assert.Equal(option, scene.control.option_choice);
        Assert.Equal((7, "menu_password"), State());
    }

    [Fact]
    public void CodeTakesFourDigitsInOrderAndCancelStartsAgain()
    {
        // An Enter with no code typed, then an Enter after two digits, both leave state 7, so
        // Enter here needs four digits.
        Touch("card c_withdrawal c_money1 b_Enter b_1 b_2 b_Enter");
        Assert.Equal((7, "password2"), State());
        Touch("b_cancel");
        Assert.Equal((7, "menu_password"), State());
        for (int digit = 5; digit <= 8; digit += 1)
        {
            Touch("b_" + digit);
            Assert.Equal((7, "password" + (digit - 4)), State());
        }
        // A fifth digit is ignored: the four code fields still hold 5, 6, 7 and 8.
        Touch("b_9");
        Assert.Equal((5, 6, 7, 8), (scene.control.password_1, scene.control.password_2, scene.control.password_3, scene.control.password_4));
        Touch("b_Enter");
        Assert.Equal((8, "menu_receipt"), State());
    }

    [Theory]
    [InlineData("c_money1", "receipt_1")]
    [InlineData("c_money2", "receipt_2")]
    [InlineData("c_money3 c_option_no", "receipt_3")]
    [InlineData("c_money4 b_7 b_Enter c_option_no", "receipt_4")]
    [InlineData("c_money4 b_2 b_Enter", "receipt_4")]
    public void ReceiptCarriesTheAmountsSlipAndLeavesWithTheCard(string amount, string slip)
    {
        // After the code, c_option_yes answers the receipt question. In the c_money3 and typed-7
        // rows, the earlier c_option_no answers the notes question.
        Touch("card c_withdrawal " + amount + " b_1 b_2 b_3 b_4 b_Enter c_option_yes");
        Assert.Equal(1, scene.control.receipt_choice);
        Assert.Equal((9, "menu_card_receipt"), State());
        Wait(1F);
        // The card and receipt have come back out toward -24.8.
        Assert.InRange(Z("c_card"), -24.82F, -24.8F);
        Assert.InRange(Z("receipt"), -24.82F, -24.8F);
        Assert.Equal(slip, GameObject.Find("receipt").renderer.material.GetTexture("_MainTex").name);
        // Touching the card again removes both objects and ends the session.
        Touch("card");
        Assert.Null(GameObject.Find("c_card"));
        Assert.Null(GameObject.Find("receipt"));
        Assert.Equal((10, "menu_end"), State());
    }

    [Fact]
    public void WithoutReceiptOnlyTheCardComesBack()
    {
        scene.control.receipt_choice = 1;
        Touch("card c_withdrawal c_money1 b_1 b_2 b_3 b_4 b_Enter c_option_no");
        Assert.Equal(0, scene.control.receipt_choice);
        Assert.Equal((9, "menu_card_receipt"), State());
        Wait(1F);
        Assert.InRange(Z("c_card"), -24.82F, -24.8F);
        // An exact -24.5 shows that the receipt never moved.
        Assert.Equal(-24.5F, Z("receipt"));
        Assert.Null(GameObject.Find("receipt").renderer.material.GetTexture("_MainTex"));
        Touch("card");
        Assert.Null(GameObject.Find("c_card"));
        Assert.NotNull(GameObject.Find("receipt"));
        Assert.Equal((10, "menu_end"), State());
    }

    [Theory]
    [InlineData("c_option_no", "money1 money2 money3 money4 money5 money6 money7")]
    [InlineData("c_option_yes", "money5_1 money6 money7")]
    public void NotesForTheAmountComeOutAndAreTakenTogether(string option, string moved)
    {
        // An amount of 7 comes out as seven notes when the option is no, and as money5_1, money6
        // and money7 when it is yes.
        Touch("card c_withdrawal c_money4 b_7 b_Enter " + option + " b_1 b_2 b_3 b_4 b_Enter c_option_no card");
        Wait(2F);
        string[] movedNotes = moved.Split(' ');
        Assert.InRange(Z(movedNotes[0]), -24.51F, -24.5F);
        foreach (string note in CashMachineScene.NoteNames)
        {
            // Notes start at z -24.2, so a note counts as moved exactly when its z is below that.
            Assert.True(movedNotes.Contains(note) == (Z(note) < -24.2F), note);
        }
        // Only money1 carries the tag money1, and touching it takes all the notes.
        Touch("money1");
        Assert.Equal(11, scene.control.start_state);
        Assert.All(CashMachineScene.NoteNames, note => Assert.Null(GameObject.Find(note)));
    }

    [Fact]
    public void ResultHoldsOneRowPerFrameUntilTheNotesAreTaken()
    {
        // A head pose set before any touch shows up unchanged in the head columns of every row.
        scene.headNode.transform.position = new Vector3(0.1F, 1.6F, -24F);
        scene.headNode.transform.localEulerAngles = new Vector3(10, 20, 30);
        Touch("card c_withdrawal c_money2 b_1 b_2 b_3 b_4 b_Enter c_option_yes card money1");
        string[] rows = File.ReadAllLines("result.csv");
        Assert.Equal("index,task num,subtask time,totaltask time,money,p1,p2,p3,p4,option,receipt,hand x,hand y,hand z,head X,head Y,head Z,head x rotate,head y rotate,head z rotate", rows[0]);
        // Frames 0 to 659 ran before the money1 touch at 11 s.
        Assert.Equal(11 * 60, rows.Length - 1);
        Assert.Equal(rows.Length - 2, scene.control.line);
        for (int i = 1; i < rows.Length; i += 1)
        {
            Assert.StartsWith(i - 1 + ",", rows[i]);
        }
        // The frame at 1 s runs just after the card touch: state 1, the subtask timer restarted,
        // the hand at the card.
        Assert.Equal("60,1,0,1,0,0,0,0,0,0,0,0,1,-24.8,0.1,1.6,-24,10,20,30", rows[61]);
        Assert.StartsWith("120,4,0,2,", rows[121]);
        // Keeps columns 0, 1 and 4 to 10: index, state, money, the four code digits, option and
        // receipt, read at the last frame.
        Assert.Equal("659,10,3,1,2,3,4,0,1", string.Join(",", rows[660].Split(',').Where((column, index) => index < 2 || index > 3 && index < 11)));

        // Once the notes are taken, further frames add no rows and leave the line count alone.
        Wait(1F);
        Assert.Equal(rows.Length - 2, scene.control.line);
        Assert.Equal(rows, File.ReadAllLines("result.csv"));
    }

    [Fact]
    public void EachAcceptedTouchSoundsOnceAndLocksOutForHalfASecond()
    {
        // Direct touches allow spacing of less than a second, which the helper cannot produce.
        scene.Touch(1F, "card");
        scene.Touch(2F, "c_check");
        // Only 0.3 s after c_check, so this touch is ignored.
        scene.Touch(2.3F, "b_cancel");
        Assert.Equal((3, "menu_check"), State());
        // 0.6 s after the last accepted touch, so this one is accepted.
        scene.Touch(2.6F, "b_cancel");
        Assert.Equal((2, "menu_choice"), State());
        scene.RunUntil(3F);
        // Three sounds: the card, c_check and the second cancel.
        Assert.Equal(3, Sounds());

        // Realigns the helper clock so its touches continue at 4, 5 and later seconds.
        clock = 3F;
        Touch("c_withdrawal c_money1 b_1 b_2 b_3 b_4 b_Enter c_option_no card");
        Wait(1F);
        int before = Sounds();
        scene.Touch(clock, "money1");
        // Taking the notes plays the sound twice.
        Assert.Equal(before + 2, Sounds());
    }
}
