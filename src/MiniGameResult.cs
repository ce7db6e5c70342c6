/*
 * A minigame score together with the nick that made it.
 */
using System;

[Serializable]
public class MiniGameResult
{
    public string nick;
    public int score;
}
