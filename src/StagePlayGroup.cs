/*
 * One row of the lobby's dynamic vertical scroll view, holding a fixed set of stage slot objects.
 * Start spreads the slots across the row's width once. Whenever the scroll view shows this row for
 * an index it calls onUpdateItem. StageUpdate then numbers each slot and sets its open state and
 * stars from SharedData's furthest stage.
 */
using UnityEngine;
using UnityEngine.UI;

public class StagePlayGroup : MonoBehaviour, Mosframe.IDynamicScrollViewItem
{
    public int _nowIndex;
    public GameObject[] _obj;
    public int _maxCount = 0;

    // Start is called before the first frame update
    void Start()
    {
        _maxCount = _obj.Length;
        RectTransform rect = transform.GetComponent<RectTransform>();
        RectTransform rObj;

        Vector3 Mypos = Vector3.zero;
        // The 1 is subtracted after the division. A row 1000 wide with 5 slots gives an offset of
        // 199.
        float offset = rect.rect.width / _maxCount - 1;
        float inner = 0f;

        for (int i = 0; i < _maxCount; i++)
        {
            _obj[i].transform.localPosition = Vector3.zero;
            rObj = _obj[i].transform.GetComponent<RectTransform>();
            // This is the space left in one column after the slot's own width, shared out over the
            // gaps. With a slot 150 wide: (199 - 150) / 4 = 12.25 per step.
            inner = offset - rObj.rect.width;
            // Divides by the item count minus one; a single item has no gaps to spread.
            inner /= System.Math.Max(_maxCount - 1, 1);
            inner *= i;

            rObj.anchorMin = new Vector2(0.5f, 0.5f);
            rObj.anchorMax = new Vector2(0.5f, 0.5f);
            rObj.localScale = new Vector3(1f, 1f, 1f);

            Mypos = _obj[i].transform.localPosition;
            // Slot i sits at i * offset plus i shares of the spare space. Continuing the example,
            // slot 4 gets x = 796 + 49 = 845.
            Mypos.x = i * offset + inner;
            Mypos.y = 0;
            _obj[i].transform.localPosition = Mypos;
            Vector2 pos = rObj.anchoredPosition;
            // Only y is reset here, which keeps the x just set.
            pos.y = 0;
            rObj.anchoredPosition = pos;
        }
    }

    public void onUpdateItem( int index )
    {
        StageUpdate(index);
    }

    public void StageUpdate( int nowIdx )
    {
        _nowIndex = nowIdx;
        _maxCount = _obj.Length;
        SharedData sharedData = FindObjectOfType<SharedData>();
        int idx = 0;

        for (int i = 0; i < _maxCount; i++)
        {
            GameObject obj = _obj[i].transform.Find("text").gameObject;
            if (null == obj)
                continue;

            // The stage number is row * slots + i + 1, so row 3 with 5 slots shows stages 16 to
            // 20.
            idx = _nowIndex; 
            idx *= _maxCount;
            idx += (i + 1);
            
            obj.GetComponent<Text>().text = idx.ToString();
            StageSlot cls_slot = _obj[i].GetComponent<StageSlot>();

            if (null != cls_slot)
            {
                // Beyond the furthest stage, only the very next one can open. It opens when it is
                // stage 1 with nothing reached, or when the furthest stage has at least one star.
                // For example, if stage 7 is the furthest with 2 stars, stage 8 is open and stage
                // 9 is locked.
                if (idx > sharedData.GetLast())
                {
                    if ((idx - sharedData.GetLast()) == 1)
                    {
                        if ((idx == 1) && (sharedData.GetLast() == 0))
                        {
                            cls_slot.SetStageInfo(idx, true, 0);
                        }
                        else
                        {
                            int nNumStar = 0;
                            sharedData.GetScore(sharedData.GetLast(), ref nNumStar);
                            if (nNumStar > 0)
                            {
                                cls_slot.SetStageInfo(idx, true, 0);
                            }
                            else
                            {
                                cls_slot.SetStageInfo(idx, false, 0);
                            }

                        }
                    }
                    else
                    {
                        cls_slot.SetStageInfo(idx, false, 0);
                    }
                }
                else
                {
                    // Stages up to the furthest one are open and show their saved stars.
                    int nNumStar = 0;
                    sharedData.GetScore(idx, ref nNumStar);
                    cls_slot.SetStageInfo(idx, true, nNumStar);
                }

                cls_slot.TextStage.text = string.Format("{0}", idx);
            }
        }
    }

    public void OnClickStagePlay( string index )
    {
        int clickIdx = System.Convert.ToInt32(index);
        int originIdx = _nowIndex; // 현재 그룹 0 ~ 4
        originIdx *= _maxCount;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
