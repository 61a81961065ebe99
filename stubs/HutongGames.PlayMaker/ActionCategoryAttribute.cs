// Stand-in for PlayMaker (HutongGames.PlayMaker): the editor category of an action, no behaviour at run time.
using System;

namespace HutongGames.PlayMaker
{
    public class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category)
        {
        }
    }
}
