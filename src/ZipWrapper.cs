/*
 * MonoBehaviour exposing one static, settable IZipWrapper shared program-wide.
 */
using UnityEngine;

public class ZipWrapper : MonoBehaviour
{
    #region Constructors

    #endregion

    #region Properties

    public static IZipWrapper Zip { get; set; }

    #endregion
    
    #region Methods

    #endregion
}
