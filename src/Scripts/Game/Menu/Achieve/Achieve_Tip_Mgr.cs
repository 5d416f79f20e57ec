/*
 * Keeps counts of achievements whose next level is reached but unclaimed, split into stage, kill
 * and skill groups, and Achieve_Need_Tip combines them into one flag. The skill count is
 * recomputed every frame in Update. The stage and kill counts are recomputed only at Start and
 * when ReCheck_All is called, as Achieve_Element.Get_Reward does.
 */
using UnityEngine;

public class Achieve_Tip_Mgr : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; Ins returns null before this component has awoken, and a later instance
    /// replaces an earlier one.
    /// </summary>
    private static Achieve_Tip_Mgr instance = null;

    [HideInInspector] public int stage_active_count = 0;
    [HideInInspector] public int kill_active_count = 0;
    [HideInInspector] public int item_active_count = 0;
    

    public static Achieve_Tip_Mgr Ins()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        ReCheck_All();
    }

    private void Update()
    {
        ReCheck_Item();
    }

    public bool Achieve_Need_Tip()
    {
        return stage_active_count > 0 || kill_active_count > 0 || item_active_count > 0;
    }

    public void ReCheck_All()
    {
        ReCheck_Stage();
        ReCheck_Kill();
        ReCheck_Item();
    }

    private void ReCheck_Stage()
    {
        stage_active_count = 0;
        foreach (var v in Game_Data.Ins().Achieve_Stage)
        {
            // Compares raw stored values, which gives the same result as Achieve_Element's
            // +1-offset comparison for stage rows.
            if (Game_Data.Ins().Achieve_Stage_Get[v.Key] < v.Value)
            {
                stage_active_count++;
            }
        }
    }

    private void ReCheck_Kill()
    {
        kill_active_count = 0;
        int _max_achieve_count = Define.ACHIEVE_COUNT.GetLength(1);

        foreach (var v in Game_Data.Ins().Achieve_Kill_Type)
        {
            int _get = Game_Data.Ins().Achieve_Kill_Get[v.Key];
            // _get equal to the column count means every level is claimed. Monsters with a
            // negative Achieve_Type have no threshold row and are skipped.
            if(_get < _max_achieve_count)
            {
                Rule.Monster_Data _monster_cfg = Sys_Data.Ins().Monster[v.Key];
                if (_monster_cfg.Achieve_Type >= 0)
                {
                    int _target = Define.ACHIEVE_COUNT[_monster_cfg.Achieve_Type, _get];

                    if (v.Value >= _target)
                    {
                        kill_active_count++;
                    }
                }
                
            }
        }
    }

    private void ReCheck_Item()
    {
        item_active_count = 0;
        int _max_achieve_count = Define.ACHIEVE_COUNT.GetLength(1);

        foreach (var v in Game_Data.Ins().Achieve_Produce_Skill)
        {
            int _get = Game_Data.Ins().Achieve_Produce_Get[v.Key];
            Rule.Skill_Data _skill_cfg = Sys_Data.Ins().Skill[v.Key];
            if (_get < _max_achieve_count && _skill_cfg.Achieve_Type >= 0)
            {
                int _target = Define.ACHIEVE_COUNT[_skill_cfg.Achieve_Type, _get];
                if (v.Value >= _target)
                {
                    item_active_count++;
                }
            }

            // The same skill is tested again for its upgrade achievement against row 5, so one
            // skill can add two to the count.
            _get = Game_Data.Ins().Achieve_Skill_Upgrade_Get[v.Key];
            if (_get < _max_achieve_count && _skill_cfg.Achieve_Type >= 0)
            {
                int _target = Define.ACHIEVE_COUNT[5, _get];
                if (Game_Data.Ins().Skill_Lv[v.Key] >= _target)
                {
                    item_active_count++;
                }
            }
        }
    }
}
