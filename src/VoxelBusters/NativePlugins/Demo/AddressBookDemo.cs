/*
 * Holds the state of a contacts demo: loaded contacts, their pictures, a scroll view and layout
 * sizes. It builds on NPDisabledFeatureDemo and declares no methods of its own.
 */
using UnityEngine;
using VoxelBusters.Utility;

namespace VoxelBusters.NativePlugins.Demo
{
    public class AddressBookDemo : NPDisabledFeatureDemo
    {
        #region Fields

        private float                   m_eachColumnWidth;
        private AddressBookContact[]    m_contactsInfo;
        private Texture[]               m_contactPictures;
        private GUIScrollView           m_contactsScrollView;

        /// <summary>
        /// Row height and the contact render cap can be changed in the Inspector.
        /// </summary>
        [SerializeField]
        private float                   m_eachRowHeight        = 150f;
        [SerializeField]
        private int                     m_maxContactsToRender  = 50;

        #endregion
    }
}
