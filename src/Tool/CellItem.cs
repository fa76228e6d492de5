/*
 * Marks a scene-list cell and exposes the Image that receives its scene sprite.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.UI;

namespace Tool
{
    public class CellItem : MonoBehaviour
    {
        public Image img;
    }
}
