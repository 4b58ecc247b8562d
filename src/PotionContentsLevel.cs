/*
 * Shows the liquid inside a bottle by enabling one of eight meshes, Contents0 to Contents105,
 * chosen by the bottle's tilt in 15-degree steps. Each frame it also turns the shown mesh 5
 * degrees toward the upright side. On mobile, the tilted meshes and this component are removed and
 * only Contents0 stays.
 */
using UnityEngine;
using System;

[Serializable]
public class PotionContentsLevel : MonoBehaviour
{
    GameObject[] contents;
    int current = -1;
    Rigidbody _rigidbody;
    int ang;

    virtual public void Awake()
    {
        if (WI.mobile)
        {
            // Removes Contents15 to Contents105 and keeps Contents0 as the single static liquid
            // mesh.
            for (int n = 15; n <= 105; n += 15)
            {
                GameObject go = transform.Find("Contents" + n).gameObject;
                DestroyImmediate(go);
            }
            Destroy(this);
        }
        else
        {
            _rigidbody = GetComponent<Rigidbody>();
        }
    }

    virtual public void Start()
    {
        current = 0;
        contents = new GameObject[8];
        // A child's name maps to its slot as n/15, giving indices 0 to 7.
        for (int n = 0; n <= 105; n += 15)
        {
            Transform t = transform.Find("Contents" + n);
            if (t)
            {
                GameObject go = t.gameObject;
                contents[n / 15] = go;
                if (n != 0) go.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Resetting to -1 makes the next UpdateLevel hide every mesh and choose again.
    /// </summary>
    virtual public void OnEnable()
    {
        current = -1;
    }

    virtual public void Update()
    {
        // The level is recomputed only while the bottle's physics body is awake.
        if (!_rigidbody.IsSleeping()) UpdateLevel();
    }

    virtual public void UpdateLevel()
    {
        if (current < 0)
        {
            foreach (GameObject obj in contents) obj.SetActive(false);
        }
        // Clamping at 106 keeps the index within 7, since 106/15 is about 7.07. A tilt of 40
        // degrees gives index 2, which is Contents30.
        float tilt = Mathf.Clamp(Vector3.Angle(transform.up, Vector3.up), 0, 106);
        int newIndex = (int)(tilt / 15);
        if (newIndex != current)
        {
            if (current >= 0) contents[current].SetActive(false);
            current = newIndex;
            contents[current].SetActive(true);
        }

        // dir is the liquid mesh's up direction for this step, rotated by 15 degrees per index.
        Vector3 dir = Quaternion.AngleAxis(-newIndex * 15, Vector3.forward) * Vector3.up;

        Quaternion q1 = new Quaternion(); q1.eulerAngles = new Vector3(270, 0, ang + 5);
        Quaternion q2 = new Quaternion(); q2.eulerAngles = new Vector3(270, 0, ang - 5);
        // Two candidate rolls 5 degrees to either side are tried, and ang moves toward whichever
        // brings dir closer to world up. It gets there over several frames and can swing back and
        // forth by 5.
        float d1 = Vector3.Angle(transform.rotation * q1 * dir, Vector3.up);
        float d2 = Vector3.Angle(transform.rotation * q2 * dir, Vector3.up);

        if (d1 > d2) ang += 5; else ang -= 5;
        Quaternion rot = contents[current].transform.localRotation;
        rot.eulerAngles = new Vector3(270, 0, ang);
        contents[current].transform.localRotation = rot;
    }
}
