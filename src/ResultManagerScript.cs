using UnityEngine;

/// <summary>
/// リザルト画面の管理
/// </summary>
public class ResultManagerScript : MonoBehaviour
{
    [SerializeField] GameObject ResultPanelObj;

    /// <summary>
    /// ストーリー終了でリザルトを表示
    /// </summary>
    public void StoryEnd()
    {
        ResultPanelObj.SetActive(true);
    }
}
