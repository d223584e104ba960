/*
 * Builds the players chosen on the player-count screen and hands them to the character view. Each
 * non-empty slot gets an inactive player instance and a random character card not yet given to
 * another player, and bot slots are flagged as bots.
 */
using UnityEngine;

public partial class PlayersCountView
{
    #region Обработчик, когда нажимается кнопка "Вперед"
    public void ClickOnNextButton()
    {
        var players = new System.Collections.Generic.List<GameObject>();
        var characterCards = CardsDeck.instance.characterCards;
        var usedCharacterCards = new bool[characterCards.Count];
        for (int i = 0; i < playerButtons.Count; i++)
        {
            if (playerTypes[i] != PlayerButtonChoice.Empty)
            {
                var playerCopy = GameManager.instance.GetInstantiatedPlayer();
                playerCopy.SetActive(false);
                players.Add(playerCopy);

                // Integer Random.Range excludes its upper bound, so indices run from 0 to Count-1;
                // a repeat roll is retried, e.g. with 3 cards and card 1 taken, rolling 1 rolls
                // again.
                var characterCardIndex = Random.Range(0, characterCards.Count);

                try
                {
                    while (usedCharacterCards[characterCardIndex])
                    {
                        characterCardIndex = Random.Range(0, characterCards.Count);
                    }
                }
                catch
                {
                    Debug.Log($"usedCharacterCards={usedCharacterCards}, characterCardIndex={characterCardIndex}, characterCards.Count={characterCards.Count}");
                }

                usedCharacterCards[characterCardIndex] = true;

                var player = playerCopy.GetComponent<Player>();
                player.SetupFromCharacterCard(characterCards[characterCardIndex]);
                
                if (playerTypes[i] == PlayerButtonChoice.Bot) { player.isBot = true; }
            }
        }
        Hide();
        UIManager.instance.characterView.characters = players;
        // The character view receives the list and starts at its first player before Setup and
        // Show run.
        UIManager.instance.characterView.characterIndex = 0;
        UIManager.instance.characterView.Setup();
        UIManager.instance.characterView.Show();
        SoundManager.instance.StopEnvironment();
    }
    #endregion
}
