/*
 * Serializable count of chat messages the player has already seen.
 */
using System;

[Serializable]
public class CompanyChatData
{
    public int numberOfSeenMessages;
}
