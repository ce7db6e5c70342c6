/*
 * Serializable wrapper of company members; the array starts out empty, not null.
 */
using System;

[Serializable]
public class Members
{
    public Member[] company_members = new Member[0];
}
