/*
 * Serializable localized story line: a description plus a list of answer and result texts.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StorylineLang
{
    public string Desc;
    public List<StorylineAnswer> result = new List<StorylineAnswer>();
}

[Serializable]
public class StorylineAnswer
{
    public string ans;
    public string res;
}
