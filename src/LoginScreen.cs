/*
 * Drives the title menu: it shows one panel at a time and starts host, server or client through
 * the network manager. Account and login results from the DHAuth authenticator appear in a popup.
 * Login and registration both start a client and poll every 0.4 seconds until the authenticator's
 * HasDH flag turns true or 5 seconds pass. They then hand the typed credentials to the
 * authenticator, and on timeout they stop the client. A shared flag keeps a second attempt from
 * starting while one is waiting.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class LoginScreen : MonoBehaviour
{
    [SerializeField]
    private GameObject loginScreen;
    [SerializeField]
    private GameObject registerScreen;
    [SerializeField]
    private GameObject clientScreen;
    [SerializeField]
    private GameObject mainScreen;
    [SerializeField]
    private GameObject accountCreationPopup;

    [SerializeField]
    private CustomNetworkManager manager;

    [SerializeField]
    private InputField rUsername, rPassword, lUsername, lPassword;

    [SerializeField]
    private TextMeshProUGUI accountCreationPopupText;

    private DHAuth auth;

    /// <summary>
    /// Guards both routines. It is set before the wait and cleared on timeout or right after the
    /// credentials are handed over, so it covers only the wait, not the server's reply.
    /// </summary>
    [SerializeField]
    private bool doingNetworkOperation = false;

    private float curTimeout;
    private float registerAuthTimeout = 5.0f;
    #region Show/Hide

    private void Start()
    {
        manager = FindObjectOfType<CustomNetworkManager>();
        // This is the authenticator instance CustomNetworkManager holds, so the HasDH flag polled
        // below is the one it resets when the client stops.
        auth = manager.authenticator as DHAuth;

        clientScreen.SetActive(false);
        registerScreen.SetActive(false);
        loginScreen.SetActive(false);
        mainScreen.SetActive(true);

        RegisterHandlers();
    }

    private void RegisterHandlers()
    {
        auth.OnAccountCreatedSucessfully.AddListener(RegistrationComplete);
        auth.OnAccountCreationFailed.AddListener(RegistrationFailed);
        auth.OnLoginFailed.AddListener(LoginFailed);
    }
    private void OnDisable()
    {
        auth.OnAccountCreatedSucessfully.RemoveListener(RegistrationComplete);
        auth.OnAccountCreationFailed.RemoveListener(RegistrationFailed);
        auth.OnLoginFailed.RemoveListener(LoginFailed);
    }
    public void Client()
    {
        clientScreen.SetActive(true);
        registerScreen.SetActive(false);
        loginScreen.SetActive(false);
        mainScreen.SetActive(false);
        // Only Client() hides the account popup; the other panel switches leave it as it is.
        accountCreationPopup.SetActive(false);

    }

    public void Register()
    {
        clientScreen.SetActive(false);
        registerScreen.SetActive(true);
        loginScreen.SetActive(false);
        mainScreen.SetActive(false);
    }

    public void Login()
    {
        clientScreen.SetActive(false);
        loginScreen.SetActive(true);
        registerScreen.SetActive(false);
        mainScreen.SetActive(false);
    }

    public void Host()
    {
        clientScreen.SetActive(false);
        registerScreen.SetActive(false);
        loginScreen.SetActive(false);
        mainScreen.SetActive(false);

        manager.StartHost();
    }

    public void Server()
    {
        clientScreen.SetActive(false);
        registerScreen.SetActive(false);
        loginScreen.SetActive(false);
        mainScreen.SetActive(false);
        manager.StartServer();
    }

    /// <summary>
    /// Invoked through the authenticator's OnAccountCreatedSucessfully event; the connection
    /// argument is not used.
    /// </summary>
    public void RegistrationComplete(NetworkConnection conn)
    {
        accountCreationPopupText.text = "Account created successfully, click to return to login.";
        accountCreationPopup.SetActive(true);
        ClearAllInputs();
    }

    public void RegistrationFailed(string reason)
    {
        accountCreationPopupText.text = reason + ", click to return to login.";
        accountCreationPopup.SetActive(true);
        ClearAllInputs();
    }
    public void LoginFailed(string reason)
    {
        accountCreationPopupText.text = reason + ", click to return to login.";
        accountCreationPopup.SetActive(true);
        ClearAllInputs();
    }
    #endregion
    #region Logic
    private void ClearAllInputs()
    {
        rUsername.text = "";
        rPassword.text = "";
        lUsername.text = "";
        lPassword.text = "";
    }
    public void ConnectToServer()
    {
        StartCoroutine(ConnectionRoutine());
    }

    private IEnumerator ConnectionRoutine()
    {
        if (doingNetworkOperation)
        {
            yield break;
        }
        curTimeout = 0;
        manager.StartClient();
        doingNetworkOperation = true;

        // Each pass waits 0.4 seconds; if HasDH never turns true, the loop ends after the 13th
        // wait, when curTimeout reaches about 5.2 and first exceeds 5.0.
        while (auth.HasDH == false && curTimeout <= registerAuthTimeout)
        {
            yield return new WaitForSeconds(.4f);
            curTimeout += .4f;
        }
        // Reached when the poll ran out; stopping the client passes through the manager's
        // OnStopClient, which clears HasDH again.
        if (curTimeout >= registerAuthTimeout)
        {
            doingNetworkOperation = false;
            manager.StopClient();
            yield break;
        }


        // Only the request is sent here; a failure comes back later through OnLoginFailed, wired
        // in RegisterHandlers.
        auth.Authenticate(lUsername.text, lPassword.text);


        doingNetworkOperation = false;

    }

    /// <summary>
    /// Same flow as ConnectionRoutine, except the guard is set before StartClient and the register
    /// fields go to auth.Register.
    /// </summary>
    private IEnumerator RegisterRoutine()
    {
        if (doingNetworkOperation)
        {
            yield break;
        }
        curTimeout = 0;
        doingNetworkOperation = true;
        manager.StartClient();



        while (auth.HasDH == false && curTimeout <= registerAuthTimeout)
        {
            yield return new WaitForSeconds(.4f);
            curTimeout += .4f;
        }

        if (curTimeout >= registerAuthTimeout)
        {
            doingNetworkOperation = false;
            manager.StopClient();
            yield break;
        }


        auth.Register(rUsername.text, rPassword.text);


        doingNetworkOperation = false;
    }

    public void RegisterAccount()
    {
        StartCoroutine(RegisterRoutine());

    }
    #endregion
}
