/*
 * Edits a 9 by 6 grid of bubble values from 0 to 5. The grid is drawn as a staggered grid of
 * colour-coded buttons and mirrored as JSON text in a field along the bottom. Clicking a cell
 * cycles its value. Typed text replaces the grid when it parses. Every button drawn rewrites the
 * text from the grid, so the field always shows the grid in canonical form.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using MiniJSON;

public class LevelEditor : MonoBehaviour
{
    /// <summary>
    /// Indexed [column, row]: 9 columns (x) by 6 rows (y).
    /// </summary>
    int[,] data;
    float cellSize;
    float xOffset;
    
    string display;

    void Awake()
    {
        data = new int[9, 6];
        // 9.5 cells fit the width because odd rows are shifted half a cell. At width 950 a cell is
        // 100, and the last odd-row cell spans 850 to 950.
        cellSize = Screen.width / 9.5f;
        xOffset = cellSize / 2f;
        Dictionary<string, object> dict = new Dictionary<string, object>();
        // Six rows of nine digits separated by single spaces, the same format GetDisplay writes.
        dict.Add("level", "000000000 000000000 000000000 000000000 000000000 000000000");
        display = MiniJSON.Json.Serialize(dict);
    }
	
    void OnGUI()
    {
        string previousDisplay = display;
        display = GUI.TextField(new Rect(0, Screen.height - (Screen.height / 10), Screen.width, Screen.height / 10), display);
        // Typed text is parsed only when it changed. A text that is not JSON with a "level" entry,
        // a digit of 6 or more, a row past nine digits or six rows, or any character other than a
        // digit or space, rejects the edit and restores the previous text.
        if (string.Compare(previousDisplay, display) != 0)
        {
            Dictionary<string, object> dict = Json.Deserialize(display) as Dictionary<string, object>;
            // A non-dictionary or a missing key gives null here. The loop then runs over an empty
            // string and success stays false.
            string level = dict != null && dict.ContainsKey("level") ? Convert.ToString(dict["level"]) : null;
            bool success = level != null;
            // The scratch grid starts at zeros, so short rows or missing rows are padded. For
            // example, "12 3" sets (0,0)=1, (1,0)=2 and (0,1)=3, and leaves the rest at 0.
            int[,] tempData = new int[data.GetLength(0), data.GetLength(1)];
            int index = 0;
            int line = 0;
            foreach (char c in level ?? string.Empty)
            {
                if (Char.IsNumber(c))
                {
                    int value = Convert.ToInt32(Char.GetNumericValue(c));
                    if (value < 6 && index < tempData.GetLength(0) && line < tempData.GetLength(1))
                    {
                        tempData[index, line] = value;
                        ++index;
                    }
                    else
                    {
                        success = false;
                        break;
                    }
                }
                else if (c == ' ')
                {
                    // Each space starts the next row, so two spaces in a row leave a row of zeros.
                    ++line;
                    index = 0;
                }
                else
                {
                    success = false;
                    break;
                }
            }
            if (success)
                data = tempData;
            else
                display = previousDisplay;
        }

        for (int x = 0; x < 9; ++x)
        {
            for (int y = 0; y < 6; ++y)
            {
                float xPos = cellSize * x;
                // Odd rows move right by half a cell to give the staggered layout.
                if (y % 2 != 0)
                {
                    xPos += cellSize / 2;
                }
                // The stored number is cast straight to BubbleType, and the button shows the
                // enum's name.
                BubbleType type = (BubbleType)data[x, y];
                GUI.color = GetColorFromType(type);
                if (GUI.Button(new Rect(xPos, cellSize * y, cellSize, cellSize), type.ToString()))
                {
                    // A click cycles the value 0, 1, 2, 3, 4, 5 and back to 0.
                    if (data[x, y] < 5)
                    {
                        ++data[x, y];
                    }
                    else
                    {
                        data[x, y] = 0;
                    }
                }
                // Rebuilt after each button each frame. Text that parsed but was formatted
                // differently is therefore replaced by the canonical form.
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("level", GetDisplay());
                display = MiniJSON.Json.Serialize(dict);

            }
        }
    }

    /// <summary>
    /// Writes the rows top to bottom, nine digits each, with a space after every row but the last.
    /// If (0,0) holds 3, the text begins "300000000 ".
    /// </summary>
    string GetDisplay()
    {
        StringBuilder sb = new StringBuilder();
        for (int y = 0; y < data.GetLength(1); ++y)
        {
            for (int x = 0; x < data.GetLength(0); ++x)
            {
                if (x == data.GetLength(0) - 1 && y < data.GetLength(1) - 1)
                {
                    sb.Append(data[x, y] + " ");
                }
                else
                {
                    sb.Append("" + data[x, y]);
                }
            }
        }
        return sb.ToString();
    }

    Color GetColorFromType(BubbleType bt)
    {
        // Types not matched below stay white.
        Color c = Color.white;
        switch (bt)
        {
            case BubbleType.None:
                c = Color.white;
                break;
            case BubbleType.Blue:
                c = Color.cyan;
                break;
            case BubbleType.Green:
                c = Color.green;
                break;
            case BubbleType.Red:
                c = Color.red;
                break;
            case BubbleType.Yellow:
                c = Color.yellow;
                break;
            case BubbleType.Purple:
                c = new Color(0.8f, 0.45f, 6f);
                break;
        }
        return c;
    }
}
