/*
 * Captures the running game in serializable snapshot objects and keeps a list of saved games in a
 * single binary file under the persistent data path. SavedGame's constructor reads the GameManager
 * and StockManager singletons, copying stock cards through DeepCopy and building one SavedPlayer
 * per player, which in turn wraps each market lot in a SavedMarketLot. SaveLoad holds the list in
 * a static field; saving and autosaving reload it from disk first, replace or add one entry, then
 * rewrite the whole file. LoadGame runs the reverse path, instantiating player objects, restoring
 * their fields and handing them with the save to GameManager.SetupParty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SavedGame
{
    /// <summary>
    /// Marks the autosave entry, which SaveLoad keeps at index 0 and which title labels with the
    /// autosave string instead of player names.
    /// </summary>
    public bool auto;
    public DateTime date;
    public string gameId;
    public int currentPlayerIndex;
    public List<SavedPlayer> players;
    public List<Card> stocks;

    /// <summary>
    /// Takes the snapshot at construction time, so GameManager.instance and StockManager.instance
    /// must already be set up.
    /// </summary>
    public SavedGame()
    {
        date = DateTime.Now;
        gameId = GameManager.instance.gameId;
        // List.IndexOf gives -1 when the current player is not in the list; title indexes players
        // with this value, so it must be a valid index.
        currentPlayerIndex = GameManager.instance.players.IndexOf(GameManager.instance.currentPlayer);

        stocks = new List<Card>();
        foreach(var card in StockManager.instance.stockCards)
        {
            stocks.Add(card.DeepCopy());
        }

        players = new List<SavedPlayer>();
        foreach(var playerObj in GameManager.instance.players)
        {
            Player player = playerObj.GetComponent<Player>();
            SavedPlayer savedPlayer = new SavedPlayer(player);
            players.Add(savedPlayer);
        }
    }

    /// <summary>
    /// Builds a display label: either the localized autosave line or all player titles joined with
    /// ", " and ended with a line break, followed by the date in dd.MM.yyyy HH:mm form and the
    /// current player's turn number. The turn shown is turnsPassed + 1, so a player with 0 turns
    /// passed shows turn 1.
    /// </summary>
    public string title
    {
        get
        {
            string info = string.Empty;

            if(auto)
            {
                info = Localization.StringForKey("autosave") + "\n";
            }
            else
            {
                foreach (var savedPlayer in players)
                {
                    // The last player gets a line break instead of a separator, so players "A" and
                    // "B" give "A, B" and then a new line.
                    if(players.IndexOf(savedPlayer) == players.Count-1)
                    {
                        info += savedPlayer.title + "\n";
                    }
                    else
                    {
                        info += savedPlayer.title + ", ";
                    }
                }
            }

            info += Localization.StringForKey("date") + ": " + string.Format("{0:dd.MM.yyyy HH:mm}", date) + "    " + Localization.StringForKey("turn") +": " + (players[currentPlayerIndex].turnsPassed+1).ToString();

            return info;
        }
    }

    void Awake()
    {
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
    }
}

/// <summary>
/// Per-player snapshot; decks are kept as a list of lists, and LoadGame turns them back into
/// HashSets in the same order.
/// </summary>
[Serializable]
public class SavedPlayer
{
    public int kLastActionWork;
    public bool dreamPassedInThisYear;
    public int cellIndex;
    public int turnsPassed;
    public int cellsPassed;
    public string title;
    public string avatar;
    public bool isBot;
    public List<int> dicesCache;

    public long money;
    public int mood;
    public Dictionary<string, int> variables;
    public Card dream;
    public List<List<Card>> decks;
    public List<SavedMarketLot> lots;
    public BalanceHistory history;

    public SavedPlayer(Player player)
    {
        title = player.title;
        kLastActionWork = player.kLastActionWork;

        avatar = player.avatarName;
        isBot = player.isBot;

        dreamPassedInThisYear = player.dreamPassedInThisYear;
        cellIndex = player.cellIndex;
        turnsPassed = player.turnsPassed;
        cellsPassed = player.cellsPassed;
        // New collections are built so later changes to the live player's lists and variables do
        // not alter the snapshot.
        dicesCache = new List<int>(player.dicesCache);
        money = player.money;
        mood = player.mood;
        variables = new Dictionary<string, int>(player.variables);

        // The player must have a dream card and a history, as DeepCopy is called on both.
        dream = player.dream.DeepCopy();

        // Outer order matches player.decks, which LoadGame relies on because it indexes decks by
        // CardCategory.
        decks = new List<List<Card>>();
        foreach(var _deck in player.decks)
        {
            List<Card> deck = new List<Card>();
            foreach (var _card in _deck)
            {
                deck.Add(_card.DeepCopy());
            }
            decks.Add(deck);
        }

        history = player.history.DeepCopy();

        lots = new List<SavedMarketLot>();
        foreach(var _lot in player.lots)
        {
            SavedMarketLot lot = new SavedMarketLot(_lot);
            lots.Add(lot);
        }
    }
}

/// <summary>
/// Snapshot of SettingsManager's volumes, balance flag and language taken at construction.
/// </summary>
[Serializable]
public class SavedSettings
{
    public float soundVolume;
    public float envVolume;
    public float musicVolume;
    public bool autoBalance;
    public string currentLanguage;

    public SavedSettings()
    {
        autoBalance = SettingsManager.instance.autoBalance;
        currentLanguage = SettingsManager.instance.currentLanguage;
        soundVolume = SettingsManager.instance.soundVolume;
        envVolume = SettingsManager.instance.envVolume;
        musicVolume = SettingsManager.instance.musicVolume;
    }
}

/// <summary>
/// The card reference is stored as is; on load it is either deep-copied for opportunity lots or
/// used only for its id to find the player's own card.
/// </summary>
[Serializable]
public class SavedMarketLot
{
    public Card card;
    public int lifetime;
    public int price;
    public bool onTransit;

    public SavedMarketLot(MarketLot lot)
    {
        card = lot.card;
        lifetime = lot.lifetime;
        price = lot.price;
        onTransit = lot.onTransit;
    }
}

public static class SaveLoad
{
    /// <summary>
    /// In-memory copy of the save file; InitFromBinary replaces it wholesale when the file exists.
    /// </summary>
    public static List<SavedGame> savedGames = new List<SavedGame>();
    /// <summary>
    /// Every save, manual and automatic, lives in this one file.
    /// </summary>
    static string savesPath { get { return Application.persistentDataPath + "/savedGames.dat"; }}

    /// <summary>
    /// The file is deleted and the list cleared only when the file exists.
    /// </summary>
    public static void ResetSaves()
    {
        if(File.Exists(savesPath))
        {
            File.Delete(savesPath);
            savedGames.Clear();
            Debug.Log("Saves reseted");
        }
    }
    /// <summary>
    /// Works on the list as currently held, without reloading, then rewrites the file; RemoveAt
    /// throws if the index is out of range.
    /// </summary>
    public static void ResetSelectedSaves(int index)
    {
        savedGames.RemoveAt(index);
        SaveLoad.SaveToBinary();
    }

    /// <summary>
    /// Without a file the list stays as it is; if reading the file throws, the stream is closed and
    /// ResetSaves deletes the file and clears the list.
    /// </summary>
    public static void InitFromBinary()
    {
        if(File.Exists(savesPath))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            FileStream file = File.Open(savesPath, FileMode.Open);

            try
            {
                savedGames = (List<SavedGame>)formatter.Deserialize(file);
                file.Close();
            }
            catch
            {
                file.Close();
                ResetSaves();
            }
        }
    }

    /// <summary>
    /// Overwrites the file with the whole list; any exception is logged as a warning and reported
    /// as false.
    /// </summary>
    static bool SaveToBinary()
    {
        try
        {
            BinaryFormatter formatter = new BinaryFormatter();
            FileStream file = File.Create(savesPath);
            formatter.Serialize(file, savedGames);
            file.Close();
            return true;
        }
        catch
        {
            Debug.LogWarning("Ошибка сохранения");
            return false;
        }
    }

    /// <summary>
    /// Reloads first so entries already on disk are kept, then keeps a single autosave at the
    /// front: [auto, A, B] becomes [new, A, B], while [A, B] becomes [new, A, B].
    /// </summary>
    public static void Autosave()
    {
        SaveLoad.InitFromBinary();
        GameManager.instance.needForAutosave = false;
        SavedGame autosave = new SavedGame();
        autosave.auto = true;

        if(savedGames.Count > 0 && savedGames[0].auto)
        {
            savedGames[0] = autosave;
        }
        else
        {
            savedGames.Insert(0, autosave);
        }
        SaveLoad.SaveToBinary();
    }

    /// <summary>
    /// Allowed only in the Waiting state; each gameId has at most one manual save, which is
    /// overwritten in place or else appended at the end.
    /// </summary>
    public static void SaveGame()
    {
        if(GameManager.instance.state != GameState.Waiting) return;

        SaveLoad.InitFromBinary();
        
        SavedGame save = null;
        foreach(var item in SaveLoad.savedGames)
        {
            if(!item.auto && item.gameId == GameManager.instance.gameId)
            {
                save = item;
                break;
            }
        }
        if(save == null)
        {
            savedGames.Add(new SavedGame());
        }
        else
        {
            SaveLoad.savedGames[SaveLoad.savedGames.IndexOf(save)] = new SavedGame();
        }

        // The saved-game log message appears only if writing the file succeeded.
        if (SaveLoad.SaveToBinary())
            LogManager.instance.Message(Localization.StringForKey("logGameSaved"));
    }

    /// <summary>
    /// Builds one player object per saved player, in saved order, then hands the list and the save
    /// to SetupParty.
    /// </summary>
    public static void LoadGame(SavedGame savedGame)
    {
        List<GameObject> players = new List<GameObject>();

        foreach (var savedPlayer in savedGame.players)
        {
            GameObject playerObj = GameManager.instance.GetInstantiatedPlayer();
            playerObj.GetComponent<SpriteRenderer>().sprite = UIManager.instance.GetImageByName(savedPlayer.avatar, UIManager.instance.avatars);
            Player player = playerObj.GetComponent<Player>();
            player.avatarName = savedPlayer.avatar;
            player.kLastActionWork = savedPlayer.kLastActionWork;
            player.title = savedPlayer.title;
            player.titleLabel.GetComponent<Text>().text = player.title;
            player.turnsPassed = savedPlayer.turnsPassed;
            player.cellsPassed = savedPlayer.cellsPassed;
            player.dicesCache = new List<int>(savedPlayer.dicesCache);
            player.moneyOp(savedPlayer.money, false);
            // Cleared right after moneyOp so the loaded player starts with an empty queue.
            player.animatedStringsQueue.Clear();
            player.mood = savedPlayer.mood;
            player.variables = new Dictionary<string, int>(savedPlayer.variables);
            player.isBot = savedPlayer.isBot;
            player.dreamPassedInThisYear = savedPlayer.dreamPassedInThisYear;
            player.cellIndex = savedPlayer.cellIndex;

            player.dream = savedPlayer.dream.DeepCopy();
            player.history = savedPlayer.history.DeepCopy();
            
            // Rebuilt as HashSets in saved order, so category-indexed access such as
            // decks[(int)CardCategory.Black] reaches the same deck.
            player.decks = new List<HashSet<Card>>();
            foreach(var savedDeck in savedPlayer.decks)
            {
                HashSet<Card> deck = new HashSet<Card>();
                foreach(var savedCard in savedDeck)
                {
                    deck.Add(savedCard.DeepCopy());
                }
                player.decks.Add(deck);
            }

            // Every loaded player ends up with a "@basket" card; if none is found, one is created
            // with the default percent and added to the Black deck, which must exist.
            player.basket = player.FindCard("@basket");
            if(player.basket == null)
            {
                player.basket = new Card("@basket");
                player.basket.category = CardCategory.Other;
                player.basket.SetTitleDict(Localization.DictionaryForKey("basketCardTitle"));
                player.basket.SetDescriptionDict(Localization.DictionaryForKey("basketCardDescription"));
                player.basket.bonusBasket = SettingsManager.basketDefaultPercent;
                player.decks[(int)CardCategory.Black].Add(player.basket);   
            }
            
            foreach(var savedLot in savedPlayer.lots)
            {
                // The lot is built without a card; its isOpportunity flag then decides whether the
                // card is a fresh deep copy or the player's own card looked up by id.
                MarketLot lot = new MarketLot(null, player, savedLot.price, savedLot.lifetime);

                if(lot.isOpportunity)
                {
                    lot.card = savedLot.card.DeepCopy();
                }
                else
                {
                    lot.card = player.FindCard(savedLot.card.id);
                }

                lot.onTransit = savedLot.onTransit;
                lot.onTransit = savedLot.onTransit;

                // Lots whose card cannot be found among the player's cards are dropped.
                if(lot.card != null)
                {
                    player.lots.Add(lot);
                }
            }
            
            players.Add(playerObj);
        }

        GameManager.instance.SetupParty(players, savedGame);
        // The log is cleared before the message, so only the loaded-game message remains.
        LogManager.instance.Clear();
        LogManager.instance.Message(Localization.StringForKey("logGameLoaded"));
    }
}
