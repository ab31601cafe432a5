/*
 * Runs a 5-by-5 colour-matching puzzle: the player picks a colour and taps a cell, and that cell's
 * whole row and column take the colour until the board equals the level's target pattern. The
 * target comes from AppManager.GetLevelBegin and is drawn on the model grid. The player's board is
 * drawn on the cube grid and mirrored in check, one letter per cell, which CheckWin compares with
 * the target. The colour flags set by SetRed and the other setters decide what SetItem paints,
 * while the panel methods switch between the start, level and game screens behind a timed mask,
 * and Save and Read keep the highest unlocked level in a binary file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class gameManager : MonoBehaviour
{
    private GameObject[,] cube;
    public GameObject cubeManager;
    public GameObject modelManager;
    private GameObject[,] model;
    public bool isred;
    public bool isyellow;
    public bool isblue;
    public bool isgreen;
    public bool isclear;
    public GameObject redButton;
    public GameObject yellowButton;
    public GameObject blueButton;
    public GameObject greenButton;
    public GameObject whiteButton;
    public Transform redPos;
    public Transform yellowPos;
    public Transform bluePos;
    public Transform greenPos;
    public Transform whitePos;
    public GameObject resetButton;
    public GameObject winPanel;
    /// <summary>
    /// Board side length. ChangeColor and SetItem use it for index arithmetic, while most other
    /// loops hard-code 5, so the two must agree.
    /// </summary>
    private int max = 5;
    private int currentLevel;
    /// <summary>
    /// One char per cell, 25 cells.
    /// </summary>
    private char[] check;
    public List<InputDataEntry> idel;
    public GameObject startPanel;
    public GameObject levelPanel;
    public GameObject gamePanel;
    public AudioClip button;
    public AudioClip set;
    /// <summary>
    /// Highest unlocked level, at least 1 after Awake; CheckLock and startpaneldestory read it.
    /// </summary>
    public int maxLevel;
    public GameData data;
    
    public GameObject mask;
    void Awake()
    {
        // The arrays are allocated here so they exist before Start and InitModel fill them.
        cube = new GameObject[5, 5];
        model = new GameObject[5, 5];
        // On a missing or unreadable file Read only logs the error, so data keeps its prior value;
        // when that is null, the else branch writes a fresh save holding level 1.
        Read();
      
        if (data != null)
        {
            maxLevel = data.GetMaxLevel();
            // Clamps a stored zero or negative value so that level 1 is always playable.
            if (maxLevel < 1)
            {
                maxLevel = 1;
            }
            Debug.Log("detail");
        }
        else
        {
            maxLevel = 1;
            data = new GameData();
            Save();
        }
        
    }


    // Use this for initialization
    void Start()
    {
        // Every cell starts as 'n', matching an empty board.
        check = new char[25];
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                check[i * 5 + j] = 'n';
            }
        }
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                // Cells map to cubeManager children in row-major order, so child 7 is row 1,
                // column 2.
                cube[i, j] = cubeManager.transform.GetChild(i * 5 + j).gameObject;
            }
        }
    }

    void Update()
    {
        // Spins the reset button 2 degrees per frame around world z, so its speed follows the
        // frame rate.
        resetButton.transform.Rotate(Vector3.forward * 2, Space.World);
    }

    //初始化关卡的模型
    public void InitModel(int level)
    {
        // A fresh check array drops the earlier board state, though the cube visuals are not
        // cleared here.
        check = new char[25];
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                check[i * 5 + j] = 'n';
            }
        }
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                model[i, j] = modelManager.transform.GetChild(i * 5 + j).gameObject;
            }
        }
        // The level must exist in the table and its pattern must hold at least 25 letters, or the
        // indexing below fails.
        string levelstr = AppManager.Instance.GetLevelBegin(level);
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                SetModelColor(levelstr[i * 5 + j], model[i, j]);
            }
        }
        currentLevel = level;
    }
    public void ResetModel()
    {
        // Every character read is 'n', and only indexes 0 to 24 are used, so all model cells are
        // hidden.
        string str = "nnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnnn";
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                model[i, j] = modelManager.transform.GetChild(i * 5 + j).gameObject;
            }
        }
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                SetModelColor(str[i * 5 + j], model[i, j]);
            }
        }
    }
    /// <summary>
    /// Children 0 to 3 are the red, yellow, green and blue overlays, and at most one is shown; an
    /// unknown letter changes nothing.
    /// </summary>
    public void SetModelColor(char c, GameObject g)
    {
        if (c == 'n')
        {
            g.transform.GetChild(0).gameObject.SetActive(false);
            g.transform.GetChild(1).gameObject.SetActive(false);
            g.transform.GetChild(2).gameObject.SetActive(false);
            g.transform.GetChild(3).gameObject.SetActive(false);
        }
        if (c == 'r')
        {
            g.transform.GetChild(0).gameObject.SetActive(true);
            g.transform.GetChild(1).gameObject.SetActive(false);
            g.transform.GetChild(2).gameObject.SetActive(false);
            g.transform.GetChild(3).gameObject.SetActive(false);
        }
        if (c == 'g')
        {
            g.transform.GetChild(0).gameObject.SetActive(false);
            g.transform.GetChild(1).gameObject.SetActive(false);
            g.transform.GetChild(2).gameObject.SetActive(true);
            g.transform.GetChild(3).gameObject.SetActive(false);
        }
        if (c == 'b')
        {
            g.transform.GetChild(0).gameObject.SetActive(false);
            g.transform.GetChild(1).gameObject.SetActive(false);
            g.transform.GetChild(2).gameObject.SetActive(false);
            g.transform.GetChild(3).gameObject.SetActive(true);
        }
        if (c == 'y')
        {
            g.transform.GetChild(0).gameObject.SetActive(false);
            g.transform.GetChild(1).gameObject.SetActive(true);
            g.transform.GetChild(2).gameObject.SetActive(false);
            g.transform.GetChild(3).gameObject.SetActive(false);
        }
    }
    public void ChangeColor(int num)
    {
        // Example: num 7 gives row 1, column 2, so all of row 1 and all of column 2 are painted,
        // and the crossing cell is painted twice with the same colour.
        int row = num / max;
        int column = num % max;
        for (int i = 0; i < max; i++)
        {
            SetItem(row, i);
        }
        for (int i = 0; i < max; i++)
        {
            SetItem(i, column);
        }
        // Runs after both loops, so the win check sees the finished move.
        CheckWin();
        audiocontroller.Instance.Playmusic(button);
    }

    /// <summary>
    /// Writes under the green flag store 'g' and show child 2, and the blue flag stores 'b' and
    /// shows child 3, matching how SetModelColor draws those letters.
    /// </summary>
    void SetItem(int row, int column)
    {
        // The flags are tested in turn, so if several were true the last one wins; if none is true
        // the cell is left unchanged. The set methods keep exactly one flag true.
        if (isred)
        {
            cube[row, column].transform.GetChild(0).gameObject.SetActive(true);
            cube[row, column].transform.GetChild(1).gameObject.SetActive(false);
            cube[row, column].transform.GetChild(2).gameObject.SetActive(false);
            cube[row, column].transform.GetChild(3).gameObject.SetActive(false);
            check[row * max + column] = 'r';
        }
        if (isyellow)
        {
            cube[row, column].transform.GetChild(0).gameObject.SetActive(false);
            cube[row, column].transform.GetChild(1).gameObject.SetActive(true);
            cube[row, column].transform.GetChild(2).gameObject.SetActive(false);
            cube[row, column].transform.GetChild(3).gameObject.SetActive(false);
            check[row * max + column] = 'y';
        }
        if (isgreen)
        {
            cube[row, column].transform.GetChild(0).gameObject.SetActive(false);
            cube[row, column].transform.GetChild(1).gameObject.SetActive(false);
            cube[row, column].transform.GetChild(2).gameObject.SetActive(true);
            cube[row, column].transform.GetChild(3).gameObject.SetActive(false);
            check[row * max + column] = 'g';
        }
        if (isblue)
        {
            cube[row, column].transform.GetChild(0).gameObject.SetActive(false);
            cube[row, column].transform.GetChild(1).gameObject.SetActive(false);
            cube[row, column].transform.GetChild(2).gameObject.SetActive(false);
            cube[row, column].transform.GetChild(3).gameObject.SetActive(true);
            check[row * max + column] = 'b';
        }
        if (isclear)
        {
            cube[row, column].transform.GetChild(0).gameObject.SetActive(false);
            cube[row, column].transform.GetChild(1).gameObject.SetActive(false);
            cube[row, column].transform.GetChild(2).gameObject.SetActive(false);
            cube[row, column].transform.GetChild(3).gameObject.SetActive(false);
            check[row * max + column] = 'n';
        }
    }
    public void SetPosition()
    {
        // The chosen colour's button sits one unit left of its rest position, and every other
        // button goes back to rest.
        Vector3 pos = new Vector3(-1, 0, 0);
        if (isred)
        {
            redButton.transform.position = redPos.position + pos;
            blueButton.transform.position = bluePos.position;
            yellowButton.transform.position = yellowPos.position;
            greenButton.transform.position = greenPos.position;
            whiteButton.transform.position = whitePos.position;
        }
        if (isblue)
        {
            redButton.transform.position = redPos.position;
            blueButton.transform.position = bluePos.position + pos;
            yellowButton.transform.position = yellowPos.position;
            greenButton.transform.position = greenPos.position;
            whiteButton.transform.position = whitePos.position;
        }
        if (isyellow)
        {
            redButton.transform.position = redPos.position;
            blueButton.transform.position = bluePos.position;
            yellowButton.transform.position = yellowPos.position + pos;
            greenButton.transform.position = greenPos.position;
            whiteButton.transform.position = whitePos.position;
        }
        if (isgreen)
        {
            redButton.transform.position = redPos.position;
            blueButton.transform.position = bluePos.position;
            yellowButton.transform.position = yellowPos.position;
            greenButton.transform.position = greenPos.position + pos;
            whiteButton.transform.position = whitePos.position;
        }
        if (isclear)
        {
            redButton.transform.position = redPos.position;
            blueButton.transform.position = bluePos.position;
            yellowButton.transform.position = yellowPos.position;
            greenButton.transform.position = greenPos.position;
            whiteButton.transform.position = whitePos.position + pos;
        }
    }
    public void SetRed()
    {
        isred = true;
        isblue = false;
        isyellow = false;
        isgreen = false;
        isclear = false;
        audiocontroller.Instance.Playmusic(set);
        SetPosition();
    }
    public void SetBlue()
    {
        isred = false;
        isblue = true;
        isyellow = false;
        isgreen = false;
        isclear = false;
        SetPosition();
        audiocontroller.Instance.Playmusic(set);
    }
    public void SetYellow()
    {
        isred = false;
        isblue = false;
        isyellow = true;
        isgreen = false;
        isclear = false;
        SetPosition();
        audiocontroller.Instance.Playmusic(set);
    }
    public void SetGreen()
    {
        isred = false;
        isblue = false;
        isyellow = false;
        isgreen = true;
        isclear = false;
        SetPosition();
        audiocontroller.Instance.Playmusic(set);
    }
    public void SetClear()
    {
        isred = false;
        isblue = false;
        isyellow = false;
        isgreen = false;
        isclear = true;
        // SetClear plays no sound, so Reset, which calls it, is silent.
        SetPosition();
    }
    string ArrToStr(char[] arr)
    {
        // Builds the 25-letter string stored as a level's start pattern, in the same row-major
        // order as check.
        string t = "";
        for (int i = 0; i < arr.Length; i++)
        {
            t += arr[i].ToString();
        }
        return t;

    }
    public void CheckWin()
    {
        // A null here, for a level missing from the table, would throw on the first comparison.
        string str = AppManager.Instance.GetLevelBegin(currentLevel);
        for (int i = 0; i < 25; i++)
        {
            if (str[i] != check[i])
            {
                return;
            }

        }
        // The mask covers the board while NextLevel runs one second later. Invoke looks the method
        // up by its name, so this string must follow any rename.
        mask.SetActive(true);
        Invoke("NextLevel", 1f);
    }
    public void Reset()
    {
        // Selecting clear first makes SetItem blank every cell and store 'n'; the clear tool stays
        // selected afterward.
        SetClear();
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                SetItem(i, j);
            }
        }
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                check[i * 5 + j] = 'n';
            }
        }
    }
    /// <summary>
    /// Appends the current board as a new level numbered count+1 and rewrites the bundled file.
    /// </summary>
    public void InsertJson(string str)
    {
        InputDataEntry ide = new InputDataEntry();
        // The file is read again here rather than taken from AppManager's list. That list is not
        // updated, so GetLevelBegin sees the new level only after AppManager loads again.
        InputData iData = JsonUtility.FromJson<InputData>(AppManager.Instance.getTextForStreamingAssets("inputdate.json"));
        idel = iData.data;
        // Assumes the levels are numbered 1 to count; with 3 entries the new level is 4.
        ide.level = iData.data.Count + 1;
        ide.start = ArrToStr(check);
        idel.Add(ide);
        // Writes to the same streaming assets file that AppManager reads at startup.
        File.WriteAllText(Application.streamingAssetsPath + "/inputdate.json", JsonUtility.ToJson(iData));
    }
    public void levelSelected(int level)
    {
        levelPanel.SetActive(false);
        gamePanel.SetActive(true);
        InitModel(level);
        currentLevel = level;
    }

    /// <summary>
    /// Unlocks one more level only when the finished level is the highest unlocked, so replaying
    /// earlier levels never raises the save. After the last level in the table nothing changes.
    /// </summary>
    public void NextLevel()
    {
        if (AppManager.Instance.GetLevelBegin(currentLevel + 1) == null)
        {
            return;
        }
        winPanel.SetActive(false);
        ResetModel();
        if (maxLevel == currentLevel)
        {

            maxLevel++;
            Save();
        }
        InitModel(currentLevel + 1);
        // InitModel leaves the player's cubes as they were, so Reset clears them for the new
        // level.
        Reset();
    }
    /// <summary>
    /// Does nothing at level 1, which has no level before it.
    /// </summary>
    public void PreviousLevel()
    {
        if (AppManager.Instance.GetLevelBegin(currentLevel - 1) == null)
        {
            return;
        }
        winPanel.SetActive(false);
        ResetModel();
        InitModel(currentLevel - 1);
        Reset();
    }

    public void Back()
    {
        mask.SetActive(true);
        // This uses the same delayed, name-based Invoke as CheckWin, letting the mask cover the
        // screen switch.
        Invoke("backSelected", 1f);
        
    }
    public void backSelected()
    {
        
        winPanel.SetActive(false);
        gamePanel.SetActive(false);
        levelPanel.SetActive(false);
        startPanel.SetActive(true);
        // Refreshes the lock icons on the level panel for any level unlocked since the panel was
        // last shown.
        CheckLock();
        audiocontroller.Instance.Playmusic(set);

    }
    public void startSelected()
    {
        mask.SetActive(true);
        Invoke("startpaneldestory",1f);
    }
    public void startpaneldestory()
    {
        startPanel.SetActive(false);
        levelPanel.SetActive(true);
        // levelSelected at once hides the level panel again and opens the game at the highest
        // unlocked level.
        levelSelected(maxLevel);
        CheckLock();
    }

    public void CheckLock()
    {
        for (int i = 0; i < levelPanel.transform.childCount; i++)
        {
            GameObject g = levelPanel.transform.GetChild(i).gameObject;
            // Child i stands for level i+1, so with maxLevel 3, children 0 to 2 lose their lock.
            // This loop only hides locks and never shows one again.
            if (i < maxLevel)
            {
                g.transform.GetChild(1).gameObject.SetActive(false);
            }
        }
    }
    private void Save()
    {
        try
        {
            // File.Create overwrites any earlier save. The file holds just one Int32, the format
            // Read expects.
            using (FileStream fs = File.Create(Application.persistentDataPath + "/GameData.data"))
            using (BinaryWriter bw = new BinaryWriter(fs))
            {
                // Copies maxLevel into data before writing, so the GameData in memory matches the
                // file.
                data.SetMaxLevel(maxLevel);
                bw.Write(data.GetMaxLevel());
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }
    private void Read()
    {
        try
        {
            using (FileStream fs = File.Open(Application.persistentDataPath + "/GameData.data", FileMode.Open))
            using (BinaryReader br = new BinaryReader(fs))
            {
                // A new GameData replaces data only after the int has been read, so a short or
                // missing file leaves data as it was.
                GameData loaded = new GameData();
                loaded.SetMaxLevel(br.ReadInt32());
                data = loaded;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }
}
