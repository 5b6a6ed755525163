/*
 * Base for debug menu commands; subclasses override Take to perform their action and name to
 * supply their button label, which defaults to debug.
 */
using UnityEngine;

namespace DinosaurLib
{
	/// <summary>
	/// debugメニュー内の操作クラス
	/// </summary>
    public abstract class DebugCommander : MonoBehaviour
    {
        public virtual void Take()
        {
        }

        public virtual string name
        {
            get
            {
                return "debug";
            }
        }
    }
}
