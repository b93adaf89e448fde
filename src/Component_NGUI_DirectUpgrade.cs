/*
 * Keeps an upgrade cost label at a fixed offset from a target object each frame, at a fixed scale,
 * and forwards clicks to the target's DirectUpgradeObject. SetTarget must be called before the
 * button can work.
 */
using UnityEngine;

public class Component_NGUI_DirectUpgrade : MonoBehaviour
{
    private GameObject _target;
    private Vector3 _offset;
    public UILabel UpgradeCost;

    public void Init(int upgradeCost)
    {
        UpgradeCost.text = upgradeCost.ToString();
        
    }
    
    public void SetTarget(Vector3 offset, GameObject target)
    {
        _offset = offset;
        _target = target;
    }

    void Update()
    {
        if (_target != null)
        {
            transform.position = _target.transform.position + _offset;
            transform.localScale = 0.006f * Vector3.one;
        }
    }

    public void OnUpgradeClicked()
    {
        _target.GetComponent<DirectUpgradeObject>().OnUpgradeClicked();
    }
}
