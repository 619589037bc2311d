// Stand-in for EZ Object Pools: on Awake the pool makes PoolSize inactive copies of its
// Template as its children; TryGetNextObject hands out a free one at the given position and
// rotation, grows when AutoResize allows it, and otherwise answers false.
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        public GameObject Template;
        public int PoolSize;
        public bool AutoResize;

        private void Awake()
        {
            for (int i = 0; i < PoolSize; i++)
            {
                Add();
            }
        }

        private GameObject Add()
        {
            var go = Instantiate(Template, transform);
            go.SetActive(false);
            return go;
        }

        public bool TryGetNextObject(Vector3 position, Quaternion rotation, out GameObject obj)
        {
            obj = null;
            for (int i = 0; i < transform.childCount && obj == null; i++)
            {
                var child = transform.GetChild(i).gameObject;
                if (!child.activeSelf)
                {
                    obj = child;
                }
            }
            if (obj == null && AutoResize)
            {
                obj = Add();
            }
            if (obj == null)
            {
                return false;
            }
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            obj.SetActive(true);
            return true;
        }
    }
}
