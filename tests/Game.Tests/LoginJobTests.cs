/*
 * Exercises the network start, the version gate, the account update, new-user setup, server time
 * and every login and onboarding path through the Login scene's own controllers. LoginScene builds
 * a LoginSceneController whose step array is indexed by the OnboardingStep value, filled with
 * inactive placeholders except for the real step controllers passed in. Facts then set
 * PlayerPrefs, press buttons, poll with EngineHost.RunUntil and read the private text fields of
 * any UIConfirmMenu. Handlers on static events are removed before asserting or in finally; the
 * cloud-script recorders are removed in Dispose, which xUnit calls after each fact.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PlayFab.Internal;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Step = Enums.OnboardingStep;

/// <summary>
/// The network start, version gate, account version update, new-user setup and server time, and the login, account
/// creation, onboarding steps, rename and push registration, through the Login scene's own controllers,
/// with plain placeholders for the step prefabs and popups the scene held.
/// </summary>
public class LoginJobTests : IDisposable
{
    private const float TIMEOUT = TestGame.TIMEOUT_SECONDS;

    /// <summary>
    /// CloudCodeManager's event is static, so every recorder is kept here for Dispose to remove;
    /// otherwise it would go on recording during later facts.
    /// </summary>
    private readonly List<Action<Enums.CloudCodeFunctionNames, string>> _cloudScriptRecorders = new List<Action<Enums.CloudCodeFunctionNames, string>>();

    public void Dispose()
    {
        // xUnit creates a fresh instance for each fact and disposes it afterwards, so only this
        // fact's recorders are removed here.
        _cloudScriptRecorders.ForEach(recorder => CloudCodeManager.RunCloudScriptSucceeded -= recorder);
    }

    #region Scene pieces

    /// <summary>A component on an inactive object: its Awake runs once the object is activated.</summary>
    private static T Inactive<T>() where T : Component
    {
        // The object is deactivated before the component is added, so Awake waits until the caller
        // has set private fields and activates it.
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    private static T Ui<T>() where T : Component
    {
        // Added to an active object, so the component wakes at once; used for plain UI parts with
        // no wiring.
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    private static List<string> PopupMessages()
    {
        // FindObjectsOfType returns active objects only, so hidden popups do not count.
        return UnityEngine.Object.FindObjectsOfType<UIConfirmMenu>().Select(p => TestGame.GetField<Text>(p, "_messageText").text).ToList();
    }

    /// <summary>Presses the accept button of every popup showing the message.</summary>
    private static void AcceptPopup(string message)
    {
        // Every popup with this message is accepted, so duplicates are all answered.
        foreach (UIConfirmMenu popup in UnityEngine.Object.FindObjectsOfType<UIConfirmMenu>())
        {
            if (TestGame.GetField<Text>(popup, "_messageText").text == message)
            {
                TestGame.GetField<Button>(popup, "_acceptButton").onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// The Login scene: LoginSceneController with one step controller per onboarding step (index = step),
    /// placeholders except the real ones given. The steps start hidden.
    /// </summary>
    private sealed class LoginScene
    {
        /// <summary>
        /// Indexed by the step's enum value.
        /// </summary>
        public UIOnboardingStepController[] Steps;

        public LoginScene(params UIOnboardingStepController[] realSteps)
        {
            // One slot for each enum value; this relies on the values running from zero without
            // gaps, since each value is used as an index.
            Steps = new UIOnboardingStepController[Enum.GetValues(typeof(Step)).Length];
            for (int i = 0; i < Steps.Length; i++)
            {
                // Each placeholder starts inactive, so its step is hidden until the scene shows
                // it.
                Steps[i] = Inactive<UIButtonClickResolvedOnboardingStepController>();
            }
            foreach (UIOnboardingStepController real in realSteps)
            {
                // A real controller replaces the placeholder at its own step's index; a later one
                // for the same step overwrites an earlier one.
                Steps[(int)StepOf(real)] = real;
            }
            LoginSceneController scene = Inactive<LoginSceneController>();
            TestGame.SetField(scene, "_onboardingStepControllers", Steps);
            TestGame.SetField(scene, "_lastButton", Ui<Button>());
            // Activation runs the scene's Awake, which starts the flow, so a step is already shown
            // when the constructor returns.
            scene.gameObject.SetActive(true);
        }

        private static Step StepOf(UIOnboardingStepController controller)
        {
            if (controller is UIEmailLoginOnBoardingStepController) return Step.LoginEmail;
            if (controller is UIEmailAccountCreationOnboardingStep) return Step.CreateEmailAccount;
            if (controller is UIChooseDisplayNameOnboardingStepController) return Step.ChooseUsername;
            if (controller is UIPullServerInfoOnboardingStepController) return Step.PullInformationFromServer;
            // Only these four controller types can be real steps; any other type throws with its
            // name.
            throw new ArgumentException(controller.GetType().Name);
        }

        /// <summary>The one step shown, or null while none or several are.</summary>
        public Step? ShownStep
        {
            get
            {
                var shown = Enumerable.Range(0, Steps.Length).Where(i => Steps[i].gameObject.activeSelf).ToList();
                // Null for zero and also for several shown steps, so polling for a step waits out
                // a transition in which two are visible.
                return shown.Count == 1 ? (Step?)shown[0] : null;
            }
        }

        /// <summary>What the previous step's button does: shows this step.</summary>
        public void Show(Step step)
        {
            // Only activates the step; whatever step is already shown stays shown.
            Steps[(int)step].gameObject.SetActive(true);
        }
    }

    private static string RegisterEmailAccount(string email, string password)
    {
        string id = null;
        Action<string> onLogin = userId => id = userId;
        // LoginManager is initialised first, so the handler below subscribes on a ready manager.
        LoginManager.Init();
        LoginManager.UserLoginSucceeded += onLogin;
        // A successful creation also logs in; UserLoginSucceeded carries the new account's id,
        // which is returned.
        LoginManager.CreateAccount(password, email);
        bool done = EngineHost.RunUntil(() => id != null, TIMEOUT);
        // Unsubscribed before the assert, so a timeout does not leave the handler attached.
        LoginManager.UserLoginSucceeded -= onLogin;
        Assert.True(done, "the account was not created");
        return id;
    }

    /// <summary>The build's version, as the GameManager prefab's inspector sets it.</summary>
    private static void SetBuildVersion(int version)
    {
        // Sets the private field on the live BBLGameManager, which is compared with the title's
        // version at the start.
        TestGame.SetField(BBLGameManager.Instance, "_androidBinaryVersion", version);
    }

    /// <summary>The cloud scripts that answer from now on, in order.</summary>
    private List<Enums.CloudCodeFunctionNames> RecordCloudScripts()
    {
        var ran = new List<Enums.CloudCodeFunctionNames>();
        // Names are appended in the order the scripts answer; the returned list keeps filling
        // until Dispose removes the recorder.
        Action<Enums.CloudCodeFunctionNames, string> recorder = (name, results) => ran.Add(name);
        _cloudScriptRecorders.Add(recorder);
        CloudCodeManager.RunCloudScriptSucceeded += recorder;
        return ran;
    }

    #endregion

    #region A: start

    [Fact]
    public void NetworkIsFullyInitializedOnlyAfterAllTenParts_ThenServerTimeIsFetched()
    {
        TestGame.Reset();
        List<Enums.CloudCodeFunctionNames> scripts = RecordCloudScripts();
        int initialized = 0;
        Action onInitialized = () => initialized++;
        NetworkInitializationManager.NetworkFullyInitialized += onInitialized;
        NetworkInitializationManager.Init();
        // Starts a seamless login with no remembered method, which makes a new device user.
        LoginManager.LoginSeamlessly();

        // A new user has no display name yet: nine of the ten parts arrive, the network is not ready.
        Assert.True(EngineHost.RunUntil(() => scripts.Contains(Enums.CloudCodeFunctionNames.GetAllUsersCharacters), TIMEOUT));
        // Three more seconds show the event is held back, not merely late.
        EngineHost.RunFor(3f);
        Assert.Equal(0, initialized);
        Assert.DoesNotContain(Enums.CloudCodeFunctionNames.GetServerTime, scripts);

        // Supplies the display name, the part still outstanding.
        UserManager.UpdateDisplayName("Tester");
        bool done = EngineHost.RunUntil(() => initialized > 0 && scripts.Contains(Enums.CloudCodeFunctionNames.GetServerTime), TIMEOUT);
        // Another second shows the event does not fire a second time; the count is asserted to be
        // exactly 1.
        EngineHost.RunFor(1f);
        NetworkInitializationManager.NetworkFullyInitialized -= onInitialized;

        Assert.True(done, "not initialized, or the server time was not fetched");
        Assert.Equal(1, initialized);
    }

    [Fact]
    public void FailedLoginShowsTheConnectionError_AndRetryReloadsTheLoginScene()
    {
        TestGame.Reset();
        TestGame.AddConfirmPopupPrefabs();
        RegisterEmailAccount("player@example.com", "secret1"); // the last method is now Email
        // The stored password is wrong, so the remembered email login the scene tries must fail.
        PlayerPrefs.SetString("Email", "player@example.com");
        PlayerPrefs.SetString("PW", "wrong-password");

        var scene = new LoginScene();
        // The pull step shows while the saved login is being tried.
        Assert.Equal(Step.PullInformationFromServer, scene.ShownStep);
        const string error = "Error: Unable to connect to Nimbus Network";
        Assert.True(EngineHost.RunUntil(() => PopupMessages().Contains(error), TIMEOUT), "no connection error shown");
        // After the failure, the choice between a new and an existing user is shown.
        Assert.Equal(Step.ChooseNewOrExistingUser, scene.ShownStep);

        AcceptPopup(error);
        // Accepting the popup reloads the Login scene.
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login", TIMEOUT), "the Login scene was not reloaded");
    }

    [Fact]
    public void AnOlderBuildIsAskedToUpdate_AndTheNetworkDoesNotFinishStarting()
    {
        TestGame.Reset();
        TestGame.AddConfirmPopupPrefabs();
        SetBuildVersion(-1); // the title's androidGameVersion is 0
        int initialized = 0;
        Action onInitialized = () => initialized++;
        NetworkInitializationManager.NetworkFullyInitialized += onInitialized;
        NetworkInitializationManager.Init();
        LoginManager.LoginSeamlessly();
        // Logging in comes first; the version is checked once the start continues.
        Assert.True(EngineHost.RunUntil(() => LoginManager.IsLoggedIn, TIMEOUT));
        UserManager.UpdateDisplayName("Tester");

        const string update = "Error: Your application must update to play!";
        bool asked = EngineHost.RunUntil(() => PopupMessages().Contains(update), TIMEOUT);
        // Three more seconds show the network stays unfinished while the update popup is up.
        EngineHost.RunFor(3f);
        NetworkInitializationManager.NetworkFullyInitialized -= onInitialized;
        Assert.True(asked, "no update popup");
        Assert.Equal(0, initialized);

        AcceptPopup(update);
        // Accepting opens the update page; EngineHost records every URL opened.
        Assert.Contains("https://store.example/update", EngineHost.OpenedUrls);
    }

    [Fact]
    public void ANewerTitleVersionReportedAfterAMatch_LeavingTheGameDisconnects()
    {
        TestGame.LogInAsGuest();
        Assert.True(EngineHost.RunUntil(() => PhotonNetwork.connected, TIMEOUT), "not connected to Photon");
        // Set after the login, so the version gate at the start has already passed.
        SetBuildVersion(-1);
        List<Enums.CloudCodeFunctionNames> scripts = RecordCloudScripts();
        // The match result's answer reports a title version newer than the build.
        CloudCodeManager.MatchCompleted("won", 3, 1, 2, null, false);
        Assert.True(EngineHost.RunUntil(() => scripts.Contains(Enums.CloudCodeFunctionNames.MatchCompleted), TIMEOUT));

        BBLGameManager.Instance.LeaveGame();
        EngineHost.RunFor(1f);
        Assert.False(PhotonNetwork.connected);
        // Leaving the game then disconnects rather than returning to the main menu.
        Assert.NotEqual("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void ANewAccountRunsTheUpdateScriptAndRecordsTheVersion_ALaterStartSkipsIt()
    {
        TestGame.Reset();
        TestGame.AddConfirmPopupPrefabs();
        // The version recorded as lastPlayedVersion once the update has been processed.
        SetBuildVersion(7);
        List<Enums.CloudCodeFunctionNames> scripts = RecordCloudScripts();
        int processed = 0;
        Action onProcessed = () => processed++;
        PlayerAccountUpdateManager.PlayerAccountVersionUpdateProcessed += onProcessed;
        TestGame.StartServicesAndLogIn("Tester");
        bool done = EngineHost.RunUntil(() => processed == 1 && UserManager.CustomDataValue("lastPlayedVersion") == "7", TIMEOUT);
        Assert.True(done, "the update was not processed, or the version was not recorded");
        // The update script runs exactly once, for the new account.
        Assert.Single(scripts, Enums.CloudCodeFunctionNames.UpdateForNewVersion);

        // Retry reloads the Login scene: the services start again and the same device logs in.
        TestGame.StartServicesAndLogIn(null);
        // The completion event fires again, but the script does not run again: the recorded
        // version matches the build.
        done = EngineHost.RunUntil(() => processed == 2, TIMEOUT);
        EngineHost.RunFor(1f);
        PlayerAccountUpdateManager.PlayerAccountVersionUpdateProcessed -= onProcessed;
        Assert.True(done, "the second start was not processed");
        Assert.Single(scripts, Enums.CloudCodeFunctionNames.UpdateForNewVersion);

        // Another script failing later is not taken for a failed update.
        CloudCodeManager.UnlockChest("no such chest");
        EngineHost.RunFor(1f);
        // Only a failure of the update script itself raises this popup.
        Assert.DoesNotContain("Update script failed. Accept to reinitialize.", PopupMessages());
    }

    [Fact]
    public void ALateStartupSuccessWhileTheUpdateScriptIsOutProcessesTheUpdateOnce()
    {
        TestGame.Reset();
        int processed = 0;
        Action onProcessed = () => processed++;
        PlayerAccountUpdateManager.PlayerAccountVersionUpdateProcessed += onProcessed;
        // A startup part's success arriving after the threshold fires the completion event once more.
        MethodInfo lateSuccess = typeof(NetworkInitializationManager).GetMethod("IncreaseSuccessedCallbacks", BindingFlags.Static | BindingFlags.NonPublic);
        bool raisedAgain = false;
        // The flag limits this to one extra success; the late success raises the completion event
        // once more, and without the flag that call would re-enter this handler.
        Action again = () => { if (!raisedAgain) { raisedAgain = true; lateSuccess.Invoke(null, new object[] { null }); } };
        NetworkInitializationManager.NetworkFullyInitialized += again;
        try
        {
            TestGame.StartServicesAndLogIn("Tester");
            EngineHost.RunFor(2f);
        }
        finally
        {
            NetworkInitializationManager.NetworkFullyInitialized -= again;
            PlayerAccountUpdateManager.PlayerAccountVersionUpdateProcessed -= onProcessed;
        }
        // Two completion events, yet the update is processed once.
        Assert.Equal(1, processed);
    }

    [Fact]
    public void AFailedUpdateScriptAsksToReinitialize_AndReturnsToLogin()
    {
        TestGame.Reset();
        TestGame.AddConfirmPopupPrefabs();
        SceneLoader.Init(); // as Bootloader does
        // The title loses the session just as the network is ready, so the update script is refused.
        Action loseSession = () => PlayFabBackend.Reset();
        NetworkInitializationManager.NetworkFullyInitialized += loseSession;
        try
        {
            TestGame.StartServicesAndLogIn("Tester");
        }
        finally
        {
            // Removed in finally, so the second start below keeps its session.
            NetworkInitializationManager.NetworkFullyInitialized -= loseSession;
        }

        const string failed = "Update script failed. Accept to reinitialize.";
        Assert.True(EngineHost.RunUntil(() => PopupMessages().Contains(failed), TIMEOUT), "no failure popup");
        AcceptPopup(failed);
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Login", TIMEOUT), "the Login scene was not loaded");

        // The Login scene starts the services again; this time the update goes through, once.
        int processed = 0;
        Action onProcessed = () => processed++;
        PlayerAccountUpdateManager.PlayerAccountVersionUpdateProcessed += onProcessed;
        TestGame.StartServicesAndLogIn("Tester");
        // The wait's result is not asserted; the extra second lets a duplicate show, and then the
        // count is checked for exactly 1.
        EngineHost.RunUntil(() => processed > 0, TIMEOUT);
        EngineHost.RunFor(1f);
        PlayerAccountUpdateManager.PlayerAccountVersionUpdateProcessed -= onProcessed;
        Assert.Equal(1, processed);
        Assert.DoesNotContain(failed, PopupMessages());
    }

    [Fact]
    public void ANewUserIsSetUpByTheServerScriptOnce_LaterLoginsAreSetUpWithoutIt()
    {
        TestGame.Reset();
        List<Enums.CloudCodeFunctionNames> scripts = RecordCloudScripts();
        int setUp = 0;
        Action onSetUp = () => setUp++;
        NewUserSetupManager.UserSetup += onSetUp;
        try
        {
            TestGame.StartServicesAndLogIn("Tester");
            // The first login of a new user raises UserSetup and runs the SetupNewUser script.
            Assert.Equal(1, setUp);
            Assert.Single(scripts, Enums.CloudCodeFunctionNames.SetupNewUser);

            TestGame.StartServicesAndLogIn(null);
            EngineHost.RunFor(1f);
            // A later login still raises UserSetup but does not run the script again.
            Assert.Equal(2, setUp);
            Assert.Single(scripts, Enums.CloudCodeFunctionNames.SetupNewUser);
        }
        finally
        {
            NewUserSetupManager.UserSetup -= onSetUp;
        }
    }

    [Fact]
    public void AfterStartTheClockIsTheServersPlusElapsedTime_AndTheWeekIdFollowsIt()
    {
        // Clears the TimeManager singleton, so a new one takes the server time fetched after this
        // start.
        typeof(TimeManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        TestGame.Reset();
        List<Enums.CloudCodeFunctionNames> scripts = RecordCloudScripts();
        TestGame.StartServicesAndLogIn("Tester");
        Assert.True(EngineHost.RunUntil(() => scripts.Contains(Enums.CloudCodeFunctionNames.GetServerTime), TIMEOUT));

        // Ten days pass in ten frames (the game paused, so nothing else catches up); the device's clock hardly moves.
        Time.timeScale = 0f;
        // Each frame lasts one day (24 × 3600 seconds); ten steps advance the game clock ten days
        // while UtcNow moves by milliseconds, hence the 9.9 to 10.1 range.
        EngineHost.FrameStep = 24 * 3600f;
        EngineHost.Step(10);
        DateTime now = TimeManager.Instance.CurrentTime();
        Assert.InRange((now - DateTime.UtcNow).TotalDays, 9.9, 10.1);
        // The week id is DayOfYear integer-divided by 7; day 45 gives 6.
        Assert.Equal(now.DayOfYear / 7, TimeManager.Instance.GetWeeklyId());

        // The weekly countdown ends where the week id changes.
        DateTime nextWeek = now + TimeManager.Instance.GetTimeUntilNextWeek();
        // The countdown's end lies in a different week, and one second before it is still the
        // current week, so it ends exactly at the boundary.
        Assert.NotEqual(now.DayOfYear / 7, nextWeek.DayOfYear / 7);
        Assert.Equal(now.DayOfYear / 7, nextWeek.AddSeconds(-1).DayOfYear / 7);
    }

    #endregion

    #region B: login and onboarding

    [Fact]
    public void TheLastMethodEmail_LogsIntoThatAccountWithTheStoredEmailAndPassword()
    {
        TestGame.Reset();
        string id = RegisterEmailAccount("player@example.com", "secret1");
        // Registering an account records Email as the last login method.
        Assert.Equal("Email", PlayerPrefs.GetString("LastLoginMethod"));
        PlayerPrefs.SetString("Email", "player@example.com");
        PlayerPrefs.SetString("PW", "secret1");

        string loggedIn = null;
        Action<string> onLogin = userId => loggedIn = userId;
        LoginManager.UserLoginSucceeded += onLogin;
        // Constructing the scene starts the remembered login with the stored email and password.
        var scene = new LoginScene();
        bool done = EngineHost.RunUntil(() => loggedIn != null, TIMEOUT);
        LoginManager.UserLoginSucceeded -= onLogin;

        Assert.True(done, "no login");
        Assert.Equal(id, loggedIn);
        // After a successful remembered login the pull step is shown.
        Assert.Equal(Step.PullInformationFromServer, scene.ShownStep);
    }

    [Fact]
    public void EmailWithoutAStoredPasswordShowsTheChoiceOfUser()
    {
        TestGame.Reset();
        PlayerPrefs.SetString("LastLoginMethod", "Email");
        PlayerPrefs.SetString("Email", "player@example.com");
        var scene = new LoginScene();
        // With no stored password no login is tried; the choice of user is shown at once, and a
        // second later nobody is logged in.
        Assert.Equal(Step.ChooseNewOrExistingUser, scene.ShownStep);
        EngineHost.RunFor(1f);
        Assert.False(LoginManager.IsLoggedIn);
    }

    [Fact]
    public void FacebookLastUsedIsRefused_AndShowsTheChoiceOfUser()
    {
        TestGame.Reset();
        PlayerPrefs.SetString("LastLoginMethod", "Facebook");
        var scene = new LoginScene();
        // The pull step shows first; the Facebook attempt is refused and ends at the choice of
        // user, with nobody logged in.
        Assert.Equal(Step.PullInformationFromServer, scene.ShownStep);
        Assert.True(EngineHost.RunUntil(() => scene.ShownStep == Step.ChooseNewOrExistingUser, TIMEOUT), "the choice of user was not shown");
        Assert.False(LoginManager.IsLoggedIn);
    }

    [Fact]
    public void LoginPopup_AfterTheSavedLoginFails_TheGuestButtonLogsIn()
    {
        TestGame.Reset();
        // The network manager is started so that the login the popup triggers has something to
        // report to.
        NetworkInitializationManager.Init();
        PlayerPrefs.SetString("LastLoginMethod", "Facebook");
        Button skip = null;
        UILoginPopup popup = TestGame.CreateSceneObject<UILoginPopup>("UI_LoginPopup", p =>
        {
            // The popup's CanvasGroup and buttons are set in the creation callback, before the
            // component wakes.
            p.gameObject.AddComponent<CanvasGroup>();
            TestGame.SetField(p, "_loginButton", TestGame.AddChild<Button>(p.gameObject, "Login"));
            TestGame.SetField(p, "_skipButton", skip = TestGame.AddChild<Button>(p.gameObject, "Skip"));
        });
        // The refused saved login brings the popup back.
        Assert.True(EngineHost.RunUntil(() => popup.gameObject.activeSelf, TIMEOUT), "the popup was not shown again");
        Assert.False(LoginManager.IsLoggedIn);

        skip.onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => LoginManager.IsLoggedIn, TIMEOUT), "the guest button did nothing");
    }

    [Fact]
    public void TheGuestButtonLogsInOnce_AndRemembersTheDeviceLogin()
    {
        TestGame.Reset();
        NetworkInitializationManager.Init();
        UIGuestLoginOnClickHandler handler = Inactive<UIGuestLoginOnClickHandler>();
        Button button = handler.gameObject.AddComponent<Button>();
        TestGame.SetField(handler, "_button", button);
        // Activated only after the button is assigned, so the handler's Awake can hook its click.
        handler.gameObject.SetActive(true);

        int logins = 0;
        Action<string> onLogin = userId => logins++;
        LoginManager.UserLoginSucceeded += onLogin;
        button.onClick.Invoke();
        // Two presses in the same frame still give a single login.
        button.onClick.Invoke();
        EngineHost.RunUntil(() => logins > 0, TIMEOUT);
        EngineHost.RunFor(1f);
        LoginManager.UserLoginSucceeded -= onLogin;

        Assert.Equal(1, logins);
        // The guest login is remembered as DeviceID for the next start.
        Assert.Equal("DeviceID", PlayerPrefs.GetString("LastLoginMethod"));
    }

    private static UIEmailLoginOnBoardingStepController EmailLoginStep(out InputField email, out InputField password, out Button next)
    {
        UIEmailLoginOnBoardingStepController step = Inactive<UIEmailLoginOnBoardingStepController>();
        // Each field is set on the inactive step, so its Awake sees the inputs and the next
        // button.
        TestGame.SetField(step, "_email", email = Ui<InputField>());
        TestGame.SetField(step, "_password", password = Ui<InputField>());
        TestGame.SetField(step, "_nextButton", next = Ui<Button>());
        return step;
    }

    [Fact]
    public void EmailLoginStep_LogsInStoresTheEntriesAndMovesOn_EmptyEntriesSendNothing()
    {
        TestGame.Reset();
        string id = RegisterEmailAccount("player@example.com", "secret1");
        // Clears the prefs the registration left, so no remembered login runs and the stored
        // values checked later can only come from this step.
        PlayerPrefs.DeleteAll();
        InputField email, password;
        Button next;
        var scene = new LoginScene(EmailLoginStep(out email, out password, out next));
        scene.Show(Step.LoginEmail);

        string loggedIn = null, failed = null;
        Action<string> onLogin = userId => loggedIn = userId;
        Action<string> onFailed = error => failed = error;
        LoginManager.UserLoginSucceeded += onLogin;
        LoginManager.UserLoginFailed += onFailed;
        email.text = "player@example.com";
        next.onClick.Invoke();
        // An empty password sends nothing: a second passes with neither success nor failure.
        EngineHost.RunFor(1f);
        Assert.Null(loggedIn);
        Assert.Null(failed);

        password.text = "secret1";
        next.onClick.Invoke();
        bool done = EngineHost.RunUntil(() => loggedIn != null, TIMEOUT);
        LoginManager.UserLoginSucceeded -= onLogin;
        LoginManager.UserLoginFailed -= onFailed;

        Assert.True(done, "no login");
        Assert.Equal(id, loggedIn);
        Assert.Equal("player@example.com", PlayerPrefs.GetString("Email"));
        Assert.Equal("secret1", PlayerPrefs.GetString("PW"));
        // After logging in, the step moves on to the pull step.
        Assert.Equal(Step.PullInformationFromServer, scene.ShownStep);
    }

    [Fact]
    public void EmailLoginStep_AWrongPasswordShowsTheServersError()
    {
        TestGame.Reset();
        TestGame.AddConfirmPopupPrefabs();
        RegisterEmailAccount("player@example.com", "secret1");
        PlayerPrefs.DeleteAll();
        InputField email, password;
        Button next;
        var scene = new LoginScene(EmailLoginStep(out email, out password, out next));
        scene.Show(Step.LoginEmail);

        email.text = "player@example.com";
        password.text = "secret2";
        next.onClick.Invoke();
        // The server's own error text is shown in a popup.
        Assert.True(EngineHost.RunUntil(() => PopupMessages().Contains("Invalid email address or password"), TIMEOUT), "no error shown");
        // The email step stays shown after the error.
        Assert.Equal(Step.LoginEmail, scene.ShownStep);
    }

    private sealed class AccountCreationStep
    {
        public UIEmailAccountCreationOnboardingStep Step = Inactive<UIEmailAccountCreationOnboardingStep>();
        /// <summary>
        /// Two fields each: the entry and its repetition.
        /// </summary>
        public InputField[] Emails = { Ui<InputField>(), Ui<InputField>() };
        public InputField[] Passwords = { Ui<InputField>(), Ui<InputField>() };
        public Text Error = Ui<Text>();
        public Button Next = Ui<Button>();

        public AccountCreationStep()
        {
            TestGame.SetField(Step, "_emailEntries", Emails);
            TestGame.SetField(Step, "_passwordEntries", Passwords);
            TestGame.SetField(Step, "_error", Error);
            TestGame.SetField(Step, "_nextButton", Next);
        }

        public void Enter(string email, string emailAgain, string password, string passwordAgain)
        {
            Emails[0].text = email;
            Emails[1].text = emailAgain;
            Passwords[0].text = password;
            Passwords[1].text = passwordAgain;
            // Entering the values and pressing next happen together, like a player finishing the
            // form.
            Next.onClick.Invoke();
        }
    }

    [Fact]
    public void CreateEmailAccount_RegistersTheAccountStoresTheEntriesAndAsksForAUsername()
    {
        TestGame.Reset();
        var form = new AccountCreationStep();
        var scene = new LoginScene(form.Step);
        scene.Show(Step.CreateEmailAccount);

        // The mixed-case email is stored exactly as entered.
        form.Enter("New.Player@example.com", "New.Player@example.com", "secret1", "secret1");
        Assert.True(EngineHost.RunUntil(() => scene.ShownStep == Step.ChooseUsername, TIMEOUT), "the username step was not shown");
        Assert.Equal("New.Player@example.com", PlayerPrefs.GetString("Email"));
        Assert.Equal("secret1", PlayerPrefs.GetString("PW"));
        Assert.Equal("Email", PlayerPrefs.GetString("LastLoginMethod"));
        Assert.True(LoginManager.IsLoggedIn);
    }

    [Fact]
    public void CreateEmailAccount_InvalidEntriesAreNamedAndNothingIsSent()
    {
        TestGame.Reset();
        var form = new AccountCreationStep();
        var scene = new LoginScene(form.Step);
        scene.Show(Step.CreateEmailAccount);

        // Each row is email, repeated email, password, repeated password and the expected error.
        // The password lengths: "short" has 5 characters, under the minimum of 6, and the triple
        // "secret1" has 21, over the maximum of 20.
        var cases = new[]
        {
            new[] { "player@example", "player@example", "secret1", "secret1", "Invalid Email" },
            new[] { "player@example.com", "player2@example.com", "secret1", "secret1", "Emails do not match" },
            new[] { "player@example.com", "player@example.com", "short", "secret1", "Password must be at least 6 characters long." },
            new[] { "player@example.com", "player@example.com", "secret1", "secret1secret1secret1", "Password can't be more than 20 characters long." },
            new[] { "player@example.com", "player@example.com", "secret1", "secret2", "Passwords do not match" },
        };
        foreach (string[] c in cases)
        {
            form.Enter(c[0], c[1], c[2], c[3]);
            // Each invalid entry is checked in the same frame as the press, so the error is set
            // without any server round trip.
            Assert.Equal(c[4], form.Error.text);
        }
        EngineHost.RunFor(1f);
        Assert.False(LoginManager.IsLoggedIn);
        // None of the five cases reached the server: nobody is logged in and the step stays.
        Assert.Equal(Step.CreateEmailAccount, scene.ShownStep);
    }

    [Fact]
    public void CreateEmailAccount_ATakenEmailShowsTheServersError()
    {
        TestGame.Reset();
        TestGame.AddConfirmPopupPrefabs();
        RegisterEmailAccount("player@example.com", "secret1");
        PlayerPrefs.DeleteAll();
        var form = new AccountCreationStep();
        var scene = new LoginScene(form.Step);
        scene.Show(Step.CreateEmailAccount);

        // The email is already registered, so the server's error is shown.
        form.Enter("player@example.com", "player@example.com", "secret2", "secret2");
        Assert.True(EngineHost.RunUntil(() => PopupMessages().Contains("Email address not available"), TIMEOUT), "no error shown");
        Assert.Equal(Step.CreateEmailAccount, scene.ShownStep);
    }

    [Fact]
    public void PullStep_FillsTheBarAsTheDataArrives_AsksANewUserForAName_ThenLoadsTheMainMenu()
    {
        TestGame.Reset();
        // The main menu scene is loaded behind a loading popup, so its prefab is needed first.
        TestGame.AddMenuLoadingPopupPrefab();
        PlayerPrefs.SetString("LastLoginMethod", "DeviceID");
        UIPullServerInfoOnboardingStepController pull = Inactive<UIPullServerInfoOnboardingStepController>();
        // The fill amount is read from the Image on the same object as the UICutoffBar.
        Image bar = pull.gameObject.AddComponent<Image>();
        TestGame.SetField(pull, "_loadingBar", pull.gameObject.AddComponent<UICutoffBar>());
        var scene = new LoginScene(pull);
        Assert.Equal(Step.PullInformationFromServer, scene.ShownStep);

        Assert.True(EngineHost.RunUntil(() => scene.ShownStep == Step.ChooseUsername, TIMEOUT), "a new user was not asked for a name");
        float beforeName = bar.fillAmount;
        // A new user without a name stops partway: the bar is neither empty nor full.
        Assert.InRange(beforeName, 0.1f, 0.95f);
        Assert.NotEqual("MainMenu", Application.loadedLevelName);

        UserManager.UpdateDisplayName("Tester"); // what the name step does
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "MainMenu", TIMEOUT), "the main menu was not loaded");
        // Once the name is set the pull completes, the bar is full and the main menu loads.
        Assert.Equal(1f, bar.fillAmount);
    }

    private static UIChooseDisplayNameOnboardingStepController NameStep(out InputField name, out Button create, out Text error)
    {
        UIChooseDisplayNameOnboardingStepController step = Inactive<UIChooseDisplayNameOnboardingStepController>();
        TestGame.SetField(step, "_displayNameInput", name = Ui<InputField>());
        TestGame.SetField(step, "_createButton", create = Ui<Button>());
        TestGame.SetField(step, "_errorText", error = Ui<Text>());
        return step;
    }

    [Fact]
    public void ANewUsersChosenNameIsTidiedAndSet_ThenTheProfileIconStepShows()
    {
        TestGame.Reset();
        PlayerPrefs.SetString("LastLoginMethod", "DeviceID");
        UIPullServerInfoOnboardingStepController pull = Inactive<UIPullServerInfoOnboardingStepController>();
        pull.gameObject.AddComponent<Image>();
        TestGame.SetField(pull, "_loadingBar", pull.gameObject.AddComponent<UICutoffBar>());
        InputField name;
        Button create;
        Text error;
        var scene = new LoginScene(pull, NameStep(out name, out create, out error));
        Assert.True(EngineHost.RunUntil(() => scene.ShownStep == Step.ChooseUsername, TIMEOUT), "the name step was not shown");

        // Spaces around and within the name, including a tab, are collapsed to single spaces and
        // trimmed.
        name.text = "  Cool \t  Name ";
        create.onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => scene.ShownStep == Step.ChooseProfileIcon, TIMEOUT), "the profile icon step was not shown");
        // The tidied name is written back into the input field as well.
        Assert.Equal("Cool Name", name.text);
        Assert.Equal("Cool Name", UserManager.CurrentUser.GamerTag);
        Assert.Equal(string.Empty, error.text);
    }

    [Fact]
    public void NamesTheCheckerRefusesShowItsReason_AndAreNotSent()
    {
        TestGame.Reset();
        InputField name;
        Button create;
        Text error;
        var scene = new LoginScene(NameStep(out name, out create, out error));
        scene.Show(Step.ChooseUsername);

        // Each row is the entry and the error shown. Trimmed, "   a  " is one character; the
        // second entry is 10 + 1 + 10 = 21 characters, over 20.
        var cases = new[]
        {
            new[] { "   a  ", "Username too short" },
            new[] { "abcdefghij klmnopqrst", "Username too long. Max characters allowed is 20" },
            new[] { "Cool#Name", "Username contains unsupported character: #" },
            new[] { "Big Shit", "Inapproprate Username." },
        };
        int sent = 0;
        // Success and failure both count, so any request that reached the server would show up
        // here.
        Action<string> onUpdate = n => sent++;
        Action<string> onFailed = e => sent++;
        UserManager.DisplayNameUpdateSucceeded += onUpdate;
        UserManager.DisplayNameUpdateFailed += onFailed;
        foreach (string[] c in cases)
        {
            name.text = c[0];
            create.onClick.Invoke();
            Assert.Equal(c[1], error.text);
        }
        EngineHost.RunFor(1f);
        UserManager.DisplayNameUpdateSucceeded -= onUpdate;
        UserManager.DisplayNameUpdateFailed -= onFailed;
        Assert.Equal(0, sent);
        Assert.Equal(Step.ChooseUsername, scene.ShownStep);
    }

    [Fact]
    public void ANameAnotherPlayerHasIsUnavailable()
    {
        TestGame.Reset();
        RegisterEmailAccount("first@example.com", "secret1");
        // The first account takes the name; the second registration then logs in as a different
        // user.
        UserManager.UpdateDisplayName("Taken");
        RegisterEmailAccount("second@example.com", "secret1");
        PlayerPrefs.DeleteAll();
        InputField name;
        Button create;
        Text error;
        var scene = new LoginScene(NameStep(out name, out create, out error));
        scene.Show(Step.ChooseUsername);

        // Refused although the case differs, so the name check ignores case; the error repeats the
        // name as entered.
        name.text = "taken";
        create.onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => error.text == "Username unavailable: taken", TIMEOUT), "not refused: " + error.text);
        Assert.Equal(Step.ChooseUsername, scene.ShownStep);
    }

    [Fact]
    public void RenamingFromTheProfilePageSpendsANameChangeToken()
    {
        TestGame.LogInAsGuest("Tester");
        TestGame.AddConfirmPopupPrefabs();
        TestGame.AddTextInputPopupPrefab();

        PurchasingManager.PurchaseGameItem("nameChange", Enums.CurrencyType.HardCurrency);
        // A name change costs one consumable token, bought with hard currency.
        Assert.True(EngineHost.RunUntil(() => UserInventoryManager.AmountOfConsumable("nameChange") == 1, TIMEOUT), "no name change token");

        UIProfilePage page = Inactive<UIProfilePage>();
        Button edit = Ui<Button>();
        TestGame.SetField(page, "_editDisplayNameButton", edit);
        TestGame.SetField(page, "_editProfileIconButton", Ui<Button>());
        // The page gets only its two edit buttons, which is all the rename path uses.
        page.gameObject.SetActive(true);
        edit.onClick.Invoke();
        UITextInputPopup shown = UnityEngine.Object.FindObjectOfType<UITextInputPopup>();
        Assert.True(shown != null, "no name input shown");
        // The entered name is tidied to "New Name" before it is sent.
        TestGame.GetField<InputField>(shown, "_inputField").text = "  New   Name ";
        TestGame.GetField<Button>(shown, "_enterButton").onClick.Invoke();

        Assert.True(EngineHost.RunUntil(() => PopupMessages().Contains("Username successfully changed to New Name")
            && UserInventoryManager.AmountOfConsumable("nameChange") == 0, TIMEOUT), "not renamed, or the token was not spent");
        Assert.Equal("New Name", UserManager.CurrentUser.GamerTag);
    }

    [Fact]
    public void ADeviceWithAPushTokenRegistersItAtTheFirstLogin_TheNextStartDoesNotRegisterAgain()
    {
        TestGame.Reset();
        // Gives the device a push token, which the first login registers on the account.
        PlayFab.PlayFabGoogleCloudMessaging.TestGiveToken("first token");
        TestGame.StartServicesAndLogIn("Tester");
        EngineHost.RunFor(1f);
        Assert.Equal("first token", TestGame.AccountField<string>("PushDeviceToken"));

        PlayFab.PlayFabGoogleCloudMessaging.TestGiveToken("second token");
        // Captures the log output of the second start.
        string log = TestGame.Log(() => { TestGame.StartServicesAndLogIn(null); EngineHost.RunFor(1f); });
        Assert.Contains("Android device is already enabled for push notifications", log);
        // The account keeps the first token; the second is not registered.
        Assert.Equal("first token", TestGame.AccountField<string>("PushDeviceToken"));
    }

    #endregion
}
