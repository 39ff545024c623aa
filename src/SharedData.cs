/*
 * Keeps each stage's best score and star count, the furthest stage reached and the stage chosen
 * for the next game. Scores and the furthest stage are mirrored in two text files under
 * Application.persistentDataPath. InitData must run before the data is read: the first instance to
 * call it becomes the static instance, survives scene loads and loads the files. Stages are
 * numbered from 1 and stored at index stage-1 in 200-slot arrays. File errors during load and save
 * are caught and ignored, leaving earlier values in memory.
 */
using System;
using UnityEngine;
using System.IO;

public class SharedData : MonoBehaviour
{
    private const int CNumMaxStage = 200;
    private const int CNumMaxScore = 99999;
    private int nLastStage;
    private int nSelectedStage;
    private bool bFirstPlay;

    private string strPathScore;
    private string strPathLast;

    private static SharedData instance = null;

    /// <summary>
    /// Stage numbers outside 1..200 index past these arrays and throw.
    /// </summary>
    private int[] StageScores = new int[CNumMaxStage];
    private int[] StageNumStars = new int[CNumMaxStage];

    void Awake()
    {

    }
    public void InitData()
    {
        if (instance == null)
        {
            instance = this;
            // Keeping this object across scene loads lets the Lobby and Game scenes read the same
            // progress.
            DontDestroyOnLoad(gameObject);
            ReadFilesOrCreateThem();
        }

        // The frame rate is set on every call, even when this object is not the stored instance.
        Application.targetFrameRate = 60;

    }

    public int getStageNum()
    {
        return nSelectedStage;
    }

    public void setStageNum(int stageNum)
    {
        nSelectedStage = stageNum;
    }

    public bool isFirstPlay()
    {
        return bFirstPlay;
    }

    public void setFirstPlay(bool bValue)
    {
        bFirstPlay = bValue;
    }

    public void ReadFilesOrCreateThem()
    {
        try
        {
            strPathScore = Application.persistentDataPath + "/score";
            strPathLast = Application.persistentDataPath + "/last";

            // A missing score file is created empty. A missing last file leaves nLastStage at 0
            // until SaveLast writes one.
            if (!File.Exists(strPathScore))
            {
                File.CreateText(strPathScore).Close();
            }
            else
            {
                ReadScores(strPathScore);
            }

            if (File.Exists(strPathLast))
            {
                nLastStage = ReadLast(strPathLast);
            }
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Each line reads "stage score [stars]" with single spaces. For example, "12 3400 2" sets
    /// StageScores[11] = 3400 and StageNumStars[11] = 2. A line with fewer than two fields stops
    /// the read. A parse error propagates to ReadFilesOrCreateThem's catch, keeping the lines
    /// already read.
    /// </summary>
    private int ReadScores(String _pathScore)
    {
        string[] strArray = File.ReadAllLines(_pathScore);

        for (int i = 0; i < strArray.Length; i++)
        {
            string[] strLine = strArray[i].Split(' ');

            if (strLine.Length < 2)
            {
                break;
            }

            int nStageNum = int.Parse(strLine[0]);
            int nScore = int.Parse(strLine[1]);

            StageScores[nStageNum - 1] = nScore;

            // Lines without a third field count as one star.
            int nStar = 1;
            if (strLine.Length == 3 && null != strLine[2])
            {
                nStar = int.Parse(strLine[2]);
            }
            StageNumStars[nStageNum - 1] = nStar;
        }

        return strArray.Length;
    }

    private int ReadLast(String _pathLast)
    {
        string[] strArray = File.ReadAllLines(_pathLast);

        return int.Parse(strArray[0]);
    }

    public void SaveScore(int stage, int score, int numstar)
    {
        // if the score is the same just return - don't save it.
        if (score == StageScores[stage - 1])
            return;

        StageScores[stage - 1] = score;
        StageNumStars[stage - 1] = numstar;

        try
        {
            StreamWriter file = File.CreateText(strPathScore);

            // Stages with score 0 are not written, so on reload they keep the default 0 score and
            // 0 stars.
            for (int i = 0; i < CNumMaxStage; i++)
            {
                if (StageScores[i] == 0)
                    continue;
                file.WriteLine((i + 1) + " " + StageScores[i] + " " + StageNumStars[i]);
            }
            file.Close();
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// nLastStage only grows. With 10 stored, SaveLast(8) is ignored and SaveLast(11) writes "11".
    /// </summary>
    public void SaveLast(int last)
    {
        try
        {

            // if the value to be saved is less than the value currently saved then
            //  it is not a valid saved value so ignore it.
            if (last <= nLastStage)
                return;

            // The field changes before the write, so a failed write still advances the in-memory
            // value.
            nLastStage = last;

            File.WriteAllText(strPathLast, last.ToString());
        }
        catch (Exception)
        {

        }
    }

    /**
     *  Get the achieved score for specified stage.
     */
    public int GetScore(int stage, ref int numstar)
    {
        numstar = StageNumStars[stage - 1];
        return StageScores[stage - 1];
    }

    /**
     *  Returns the last stage number that was found saved in the last file 
     *  (var nLastStage)  stored in save data folder in the hard drive.
     */
    public int GetLast()
    {
        return nLastStage;
    }
}
