// The start: Unity's part and no more. Registers the scenes, fills the stand-in server's data, loads
// the splash and runs frames until the menu is up (the game's log prints as it runs).
using System;
using System.Collections.Generic;
using System.IO;
using GameAnalyticsSDK;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;

Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-example");

// the promotion list PromoteSystem reads, with one blank poster
string dir = Application.persistentDataPath, poster = "file://" + Path.Combine(dir, "poster.png"), page = "https://example.com/another";
File.WriteAllBytes(Path.Combine(dir, "poster.png"), new Texture2D(320, 180).EncodeToPNG());
File.WriteAllLines(Path.Combine(dir, "promo.txt"), new[] {
    "Another Game", "com.example.another", "0", "3", "60", "Our new game", "Get it", poster, poster, poster, page, page, page, "0", "another", "*",
    "Another Game", "com.example.another", "1", poster, page, page, "1", "*" });

GameAnalytics.RemoteConfigs["CServer"] = GameScenes.TitleId;
PlayFabServer.Titles[GameScenes.TitleId] = new Dictionary<string, string> { ["DiscountPrice"] = "0.8", ["Nowruz"] = "1", ["Gifts"] = "welcome:-1:500" };

GameScenes.Register();
bool menuShown = false;
Scenes.OnLoadSceneEvent += s => menuShown = s == SceneEnum.Menu;
SceneManager.sceneLoaded += (scene, mode) => Debug.Log("Scene loaded: " + scene.name);
SceneManager.LoadScene("Splash");
bool up = Host.RunUntil(() => menuShown && MainMusic.Instance.IsPlaying && !Core.Instance.BlackPageRefrence.BlackObject.activeSelf
    && ServerSystem.Instance.CurrentState != ServerSystem.State.Connecting, 30);
Host.Run(0.5f);
Console.WriteLine(up ? $"Menu is up: scene {SceneManager.GetActiveScene().name}, music playing, fade lifted, server {ServerSystem.Instance.CurrentState}."
    : "The menu did not come up.");
return up ? 0 : 1;
