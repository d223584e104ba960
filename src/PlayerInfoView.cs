/*
 * Shows a player's name and, on hover or tap, swaps it for a panel with that player's money,
 * cashflow, income, expense, active and passive totals and time. Awake wires pointer events
 * through an EventTrigger added at runtime. Show fills every text from the Player at that moment
 * and cross-fades the two faders, and Hide fades back to the title. In debug builds a pointer
 * press also loads the player into the balance panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PlayerInfoView : MonoBehaviour
{
    #region Серилизация полей
    [SerializeField]
    private GameObject playerTitle, infoPanel;
    [SerializeField]
    private Text title, money;
    [SerializeField]
    private Text cashflow, income, expense, active, passive, time;
    [SerializeField]
    private Player player;
    [SerializeField]
    private FadeInOut faderInfo, faderTitle;
    #endregion

    #region Приватные переменные
    private EventTrigger trigger;
    #endregion

    #region MonoBehaviour Callbacks
    void Awake()
    {
        // The trigger is added in code, so the handlers below need no setup in the Inspector.
        trigger = gameObject.AddComponent<EventTrigger>();

        EventTrigger.Entry
            pointerEnter = new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerEnter,
                callback = new EventTrigger.TriggerEvent()
            },
            pointerExit = new EventTrigger.Entry
            {
                eventID = EventTriggerType.PointerExit,
                callback = new EventTrigger.TriggerEvent()
            },
			pointerDown = new EventTrigger.Entry
			{
				eventID = EventTriggerType.PointerDown,
				callback = new EventTrigger.TriggerEvent()
			};
		// Each entry needs its own TriggerEvent and listener before it is added to the trigger's
		// list; enter shows the info panel and exit hides it.
		UnityEngine.Events.UnityAction<BaseEventData> enterDelegate = OnMouseEnter;
        pointerEnter.callback.AddListener(enterDelegate);
        trigger.triggers.Add(pointerEnter);

        UnityEngine.Events.UnityAction<BaseEventData> exitDelegate = OnMouseExit;
        pointerExit.callback.AddListener(exitDelegate);
        trigger.triggers.Add(pointerExit);

		// Отладка
		UnityEngine.Events.UnityAction<BaseEventData> downDelegate = OnMouseDown;
		pointerDown.callback.AddListener(downDelegate);
		trigger.triggers.Add(pointerDown);

		// The info panel starts inactive, and OnTap checks that flag to choose between Show and
		// Hide.
		infoPanel.SetActive(false);
    }
    void Start()
    {
        faderTitle.FadeIn();
    }
	// Отладка
    /* Обработка клика мыши по игроку - его информация открывается в баланс-панели
     * 
     * (Две строки) Проверка, что это режим отладки:
     */
	public void OnMouseDown(BaseEventData baseEvent)
	{
		// Outside debug builds a pointer press does nothing.
		if (Debug.isDebugBuild)
		{
			// Показываем информацию о деньгах игрока в баланс-панели
			UIManager.instance.balanceView.player = player.GetComponent<Player>();
			// Undefined is passed as the balance state, and UpdateUI redraws the panel for the
			// player just set.
			UIManager.instance.balanceView.UpdateUI(BalanceState.Undefined);
		}
	}
	public void OnMouseEnter(BaseEventData baseEvent)
    {
        Show();
    }
    public void OnMouseExit(BaseEventData baseEvent)
    {
        Hide();
    }
    #endregion
    #region Срабатывает событие, когда нажимается кнопка: OnTap()
    /// OnTap - Используется для отображения расширенной информации на сенсорных устройствах
    public void OnTap()
    {
        // Touch devices get no hover, so a tap toggles the panel, judged by the panel's active
        // flag rather than by the faders.
        if (infoPanel.activeSelf)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }
    #endregion

    private void Show()
    {
        title.text = player.title;
        // Each amount gets group separators, no decimals, a non-breaking space and the currency
        // unit, e.g. 12500 shows as 12,500 in an English culture.
        money.text = string.Format("{0:n0}", player.money) + "\u00A0" + Localization.units.currency;
        cashflow.text = string.Format("{0:n0}", player.cashflow) + "\u00A0" + Localization.units.currency;
        income.text = string.Format("{0:n0}", player.income) + "\u00A0" + Localization.units.currency;
        expense.text = string.Format("{0:n0}", player.expense) + "\u00A0" + Localization.units.currency;
        active.text = string.Format("{0:n0}", player.active) + "\u00A0" + Localization.units.currency;
        passive.text = string.Format("{0:n0}", player.passive) + "\u00A0" + Localization.units.currency;
        time.text = player.time + "\u00A0" + Localization.units.time;
        faderInfo.FadeIn();
        faderTitle.FadeOut();
    }
    private void Hide()
    {
        faderInfo.FadeOut();
        faderTitle.FadeIn();
    }
}
