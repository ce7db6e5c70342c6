/*
 * Serializable list of minigame scores, empty by default.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MiniGameResults
{
    public List<MiniGameResult> scores = new List<MiniGameResult>();
}
