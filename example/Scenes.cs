/*
 * Each builder creates objects with Make, wires them into the public fields of the manager
 * components, and hides with SetActive(false) what starts off screen. Both builders share the
 * static skins array, so the menu's skin images and the spawner's renderers hold the same three
 * Sprite objects in the same order. BuildGame uses Pool for the obstacle pools and Panel for the
 * UI panels.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the Main and Game scenes as Unity would load them: every object with its inspector values, before any
/// Awake. Art is a blank placeholder sprite. UI objects stand under "Canvas", and buttons are named after the
/// method that their click calls.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Static, so the Sprites outlive scene loads and index i names the same skin in both scenes.
    /// </summary>
    static readonly Sprite[] skins = { new Sprite { name = "ball0" }, new Sprite { name = "ball1" }, new Sprite { name = "ball2" } };

    public static void BuildMain()
    {
        Make("Main Camera").AddComponent<Camera>();
        Transform ui = Make("Canvas").transform;
        GameObject managers = Make("Managers");
        MainSceneManager menu = managers.AddComponent<MainSceneManager>();
        // Host looks for a clicked method on every behaviour of Managers, so FacebookShare's
        // methods can be clicked as well as the menu's.
        managers.AddComponent<FacebookShare>();
        Make("AdManager").AddComponent<AdManager>();

        menu.coinText = Label("Coins", ui);
        menu.highscoreText = Label("HighScore", ui);
        menu.currentBallLevelText = Label("BallLevel", ui);
        menu.ballLevelButton = Make("UpgradeBallDamage", ui);
        // Labels under a button share its visibility: hiding the button hides its level and cost
        // texts.
        menu.nextBallLevelText = Label("NextBallLevel", menu.ballLevelButton.transform);
        menu.costTextBallLevel = Label("BallLevelCost", menu.ballLevelButton.transform);
        menu.currentFireSpeedLevelText = Label("FireSpeed", ui);
        menu.fireSpeedButton = Make("UpgradeFireTime", ui);
        menu.nextFireSpeedLevelText = Label("NextFireSpeed", menu.fireSpeedButton.transform);
        menu.costTextFireSpeedLevel = Label("FireSpeedCost", menu.fireSpeedButton.transform);
        menu.facebookButton = Make("Share", ui);
        menu.dailyBonusButton = Make("OnDailyBonusButtonClicked", ui);
        menu.dailyBonusButtonImage = Make("Gift", menu.dailyBonusButton.transform);
        // Starts hidden; until something activates it, a click on OnDailyBonusButtonClicked
        // answers "not on screen".
        menu.dailyBonusButton.SetActive(false);

        menu.ballImage = Make("BallImage", ui).AddComponent<Image>();
        // PrevBall and NextBall have no field; they exist so that Host finds them on screen when
        // their methods are clicked.
        Make("PrevBall", ui);
        Make("NextBall", ui);
        menu.playButton = Make("PlayGame", ui);
        menu.buyButton = Make("BuyBall", ui);
        menu.costText = Label("SkinCost", menu.buyButton.transform);
        menu.buyButton.SetActive(false);
        // Inactive and outside the Canvas, so the skin objects are data only: Find, Show and
        // FindObjectsOfType never reach them.
        Transform skinList = Make("Skins").transform;
        skinList.gameObject.SetActive(false);
        menu.balls = skins.Select(s =>
        {
            GameObject skin = Make(s.name, skinList);
            skin.AddComponent<Image>().sprite = s;
            return skin;
        }).ToArray();
        // Matches skins by index: ball0 is free, ball1 costs 100 and ball2 costs 300.
        menu.ballCosts = new[] { 0, 100, 300 };
    }

    /// <summary>
    /// Blocks rise in two lanes from y -6 to 3. Balls fall from a spawn point 2 units below the shooter's pivot,
    /// so a turn of the shooter moves it over a lane; a turn of 20 degrees or more either way reaches one.
    /// </summary>
    public static void BuildGame()
    {
        Make("Main Camera").AddComponent<Camera>();
        Transform ui = Make("Canvas").transform;
        GameObject managers = Make("Managers");
        GameManager game = managers.AddComponent<GameManager>();
        InputController input = managers.AddComponent<InputController>();

        game.coinText = Label("Coins", ui);
        game.coinLerpTransform = Make("CoinIcon", ui, 2.3f, 4.6f, 0.3f, 0.3f).transform;
        game.scoreText = Label("Score", ui);
        game.tutorialHand = Make("TutorialHand", ui);
        Make("Pause", ui);
        // Each panel holds one child per button name and starts hidden, so its buttons stay off
        // screen until the panel is shown.
        game.pausePanel = Panel("PausePanel", ui, "Cont", "PlayButtonClicked");
        game.contPanel = Panel("ContPanel", ui, "WatchAdToCont");
        game.contLerpImage = Make("Countdown", game.contPanel.transform).AddComponent<Image>();
        game.gameOverPanel = Panel("GameOverPanel", ui, "PlayButtonClicked");
        game.gameOverScore = Label("FinalScore", game.gameOverPanel.transform);
        game.gameOverCoin = Label("FinalCoins", game.gameOverPanel.transform);
        game.particle = Make("Particle");
        game.particle.AddComponent<ParticleSystem>();
        game.particle.SetActive(false);

        input.obj = Make("Shooter", null, 0, 4.5f);
        BallSpawner spawner = Make("BallSpawner").AddComponent<BallSpawner>();
        // Placed at y 2.5 in world units, 2 below the Shooter at 4.5. A 20 degree turn moves it
        // 2·sin 20° ≈ 0.68 sideways. A ball 0.3 wide and a block 1.2 wide overlap while their
        // centres are less than (0.3 + 1.2) / 2 = 0.75 apart, and 1.4 − 0.68 = 0.72 is less than
        // that.
        spawner.spawnPositionForBall = Make("BallSpawnPoint", input.obj.transform, 0, 2.5f).transform;
        spawner.prefabBall = Make("Ball", null, 0, 0, 0.3f, 0.3f);
        spawner.prefabBall.AddComponent<SpriteRenderer>();
        spawner.prefabBall.AddComponent<Rigidbody2D>();
        spawner.prefabBall.AddComponent<BoxCollider2D>();
        // The template is inactive, so the physics loop, which only walks active bodies, never
        // moves it.
        spawner.prefabBall.SetActive(false);
        spawner.balls = Make("Balls");
        spawner.forceMagnetitude = 300;
        Transform skinList = Make("BallSkins").transform;
        skinList.gameObject.SetActive(false);
        spawner.ballSprites = skins.Select(s =>
        {
            SpriteRenderer skin = Make(s.name, skinList).AddComponent<SpriteRenderer>();
            skin.sprite = s;
            return skin;
        }).ToArray();

        ObstacleSpawner obstacles = Make("ObstacleSpawner").AddComponent<ObstacleSpawner>();
        obstacles.gameManager = game;
        obstacles.spawnDuration = 2;
        obstacles.spawnLuck = 47;
        obstacles.colors = new[] { new Color(0.9f, 0.3f, 0.3f), new Color(0.3f, 0.6f, 0.9f), new Color(0.4f, 0.8f, 0.4f) };
        // The lanes lie at x −1.4 and x 1.4.
        obstacles.s1 = Make("S1", null, -1.4f, -6).transform;
        obstacles.e1 = Make("E1", null, -1.4f, 3).transform;
        obstacles.s2 = Make("S2", null, 1.4f, -6).transform;
        obstacles.e2 = Make("E2", null, 1.4f, 3).transform;
        // The second argument becomes the TypeObstacles type of every root in that pool.
        obstacles.obstacle1 = Pool("Obstacles1", 1);
        obstacles.obstacle2 = Pool("Obstacles2", 2);
        obstacles.obstacle3 = Pool("Obstacles3", 3);
        obstacles.stars = Pool("Stars", 4);

        // A static collider 10 wide: a falling ball 0.3 high first overlaps it when its centre
        // passes below y −5.5 + (0.5 + 0.3) / 2 = −5.1.
        GameObject deadArea = Make("DeadArea", null, 0, -5.5f, 10, 0.5f);
        deadArea.AddComponent<BoxCollider2D>();
        deadArea.AddComponent<DeadAreaCollider>().ballSpawner = spawner;
        GameObject end = Make("GameOverChecker", null, 0, 3.2f, 10, 0.2f);
        end.AddComponent<BoxCollider2D>();
        // A Rigidbody2D without gravity stays at y 3.2 but is still tested against static
        // colliders such as block bodies. A block 0.8 high meets it once its centre rises above
        // 3.2 − (0.2 + 0.8) / 2 = 2.7, before the lane ends at 3; at zero velocity, the flip on
        // contact leaves it still.
        end.AddComponent<Rigidbody2D>().gravityScale = 0;
        end.AddComponent<GameOverChecker>();
    }

    /// <summary>
    /// A pool of inactive roots. A block's child 0 holds Obstacle and child 1 its particle; a star's child 0
    /// holds the Star at its child 1.
    /// </summary>
    static GameObject Pool(string name, int type)
    {
        GameObject pool = Make(name);
        for (int i = 0; i < 4; i++)
        {
            GameObject root = Make(type < 4 ? "Block" : "Star", pool.transform);
            root.AddComponent<TypeObstacles>().type = type;
            root.SetActive(false);
            // Blocks get a 1.2 by 0.8 body; a star's body stays 1 by 1, and its collider goes on a
            // 0.6 child below.
            GameObject body = Make("Body", root.transform, 0, 0, type < 4 ? 1.2f : 1, type < 4 ? 0.8f : 1);
            if (type == 4)
            {
                Make("Shine", body.transform);
                // body now names the inner Star, so the renderer, collider, Hp text and Star
                // component land on it, and Shine stays child 0.
                body = Make("Star", body.transform, 0, 0, 0.6f, 0.6f);
            }
            body.AddComponent<SpriteRenderer>();
            body.AddComponent<BoxCollider2D>();
            TextMeshPro hp = Make("Hp", body.transform).AddComponent<TextMeshPro>();
            if (type == 4)
            {
                body.AddComponent<Star>().text = hp;
            }
            else
            {
                body.AddComponent<Obstacle>().text = hp;
                // Made after Body, so the particle is the root's child 1.
                Make("Particle", root.transform).AddComponent<ParticleSystem>();
            }
        }
        return pool;
    }

    static GameObject Panel(string name, Transform parent, params string[] buttons)
    {
        GameObject panel = Make(name, parent);
        foreach (string button in buttons)
        {
            Make(button, panel.transform);
        }
        panel.SetActive(false);
        return panel;
    }

    static Text Label(string name, Transform parent) => Make(name, parent).AddComponent<Text>();

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float width = 1, float height = 1)
    {
        GameObject o = new GameObject(name);
        // Position is set before parenting, and this engine keeps world positions, so x and y are
        // world coordinates, not offsets from the parent. Scale stays local and multiplies down
        // the hierarchy.
        o.transform.position = new Vector3(x, y, 0);
        o.transform.localScale = new Vector3(width, height, 1);
        o.transform.parent = parent;
        return o;
    }
}
