/*
 * Sets up the Facebook SDK when this object wakes and lets the player share the store link. A
 * completed share triggers the one-time coin reward on the MainSceneManager attached to the same
 * GameObject. It also logs a custom analytics event.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.UI;
using System;
using Fabric.Answers;

public class FacebookShare : MonoBehaviour
{
    // Use this for initialization
    private void Awake()
    {
        // If the SDK was initialized earlier, only the app-activation event is sent.
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {

        }
        else
        {

        }
    }

    private void ShareCallback(IShareResult result)
    {
        // The reward is given only in the last branch. That branch is reached when the share was
        // not cancelled, reported no error and returned no post id.
        if (result.Cancelled || !String.IsNullOrEmpty(result.Error))
        {
            Debug.Log("ShareLink Error: " + result.Error);
        }
        else if (!String.IsNullOrEmpty(result.PostId))
        {
        }
        else
        {
            Debug.Log("ShareLink success!");

            //Increase coin
            GetComponent<MainSceneManager>().FacebookShareCompleted();

            Answers.LogCustom("Facebook Shared", null);
        }
    }

    public void Share()
    {
        string androidUrl = "https://play.google.com/store/apps/details?id=com.draroro.infinityballs";


        FB.ShareLink(
            contentURL: new Uri(androidUrl),
            contentTitle: "Nonstop Balls",
            contentDescription: "Nonstop brick breaking action!!",
            callback: ShareCallback);


    }

    

}
