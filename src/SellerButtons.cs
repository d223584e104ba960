using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line on the chart, and the string named need that goes with it.
/// </summary>
[System.Serializable]
public class Line
{
    //Line - Socket
    public UnityEngine.UI.Extensions.UILineRenderer connect;
    //Something is required for access to the current level
    public string need;
}

/// <summary>
/// Time management card button, with its frame, its icon and its connecting lines.
/// </summary>
[System.Serializable]
public class BtnTime
{
    //Кнопка перехода к карточке хронометража
    public Button btn;
    //Name of the timekeeping card
    public string nameBtn;
    //Ссылка на фрейм
    [HideInInspector] public Image img;
    //A reference to the image of the object
    [HideInInspector] public Image icon;
    //Доступна ли карта для перехода 
    [HideInInspector] public bool access;
    //Line - Sockets
    public List<Line> connects;
}
