/*
 * Keeps the first Init_Game object alive across scene loads and runs one-time setup on it.
 * Managers are created in a fixed order, then the save is either loaded and corrected, or created
 * and written. Finally, a web coroutine fetches a remote flag.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Init_Game : MonoBehaviour
{
    private static GameObject DDgo;

    void Awake()
    {
        //防止场景切换，脚本执行2次
        if (DDgo == null)
        {
            DDgo = gameObject;
            DontDestroyOnLoad(DDgo);
            init_data();
        }
        else
        {
            // Any later copy is destroyed so setup never runs twice.
            if (DDgo != gameObject)
                Destroy(gameObject);
        }
    }
    //游戏数据初始化
    private void init_data()
    {
        //文件初始化
        Prefab_Manager.Ins();
        I2.Loc.LocalizationManager.CurrentLanguage = "简体中文";

        //系统数据初始化
        Sys_Data.Ins();

        //广告初始化
        Ad_Manager.Ins();

        //配置数据初始化
        Save_Load_Manager.Ins().Load_Configure();

        //存档数据初始化
        if (PlayerPrefs.HasKey(Define.SAVE_NAME))
        {
            // The save is corrected right after loading, before other code reads the data.
            Save_Load_Manager.Ins().Load_Game();
            //老档纠正
            Game_Data.Ins().Correct_Save_Data();
        }
        else
        {
            Game_Data.Ins().New_Data();
            // The fresh data is written at once, so the key exists on the next launch.
            Save_Load_Manager.Ins().Save_Game();
        }

        // This runs as a coroutine on the persistent object. The second callback sets tp_param
        // true only when affected_row is exactly 1, then sets is_tp_got.
        StartCoroutine(WebOperator.WebOperatorFunctions.GetTpBoolProcedure((req) =>
        {
            Debug.Log("tp:" + RankingListLongLiveData.a_uniq.tp_param.ToString());
        }, (clondResult) =>
        {
            if (clondResult.affected_row == 1)
            {
                RankingListLongLiveData.a_uniq.tp_param = true;
            }
            else
            {
                RankingListLongLiveData.a_uniq.tp_param = false;
            }
            RankingListLongLiveData.a_uniq.is_tp_got = true;
            Debug.Log("tp:" + RankingListLongLiveData.a_uniq.tp_param.ToString());
        }));
    }

    private void OnApplicationFocus(bool isFocus)
    {

    }
}
