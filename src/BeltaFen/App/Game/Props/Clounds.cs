/*
 * Scrolls every child cloud horizontally with the level wind and wraps each one to the opposite
 * side of LevelArea once it has fully left it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeltaFen.App.Game.Props
{
    public class Clounds : MonoBehaviour
    {
        public float Speed = 2f;
        protected List<CloudStruct> Clouds = new List<CloudStruct>();
        private void Awake()
        {
            // Children are cached once here, so clouds added later are not moved.
            for (int i = 0; i < gameObject.transform.childCount; i++) {
                Clouds.Add(new CloudStruct {
                    SpriteRenderer = gameObject.transform.GetChild(i).GetComponent<SpriteRenderer>(),
                    GameObject = gameObject.transform.GetChild(i).gameObject
                });
            }
        }

        private void FixedUpdate()
        {
            for (int i = 0; i < Clouds.Count; i++) {
                // Clouds move against the sign of WindDirection at WindDirection × Speed units per
                // second; inside FixedUpdate, Time.deltaTime returns the fixed step.
                Clouds[i].GameObject.transform.position = new Vector3(
                    Clouds[i].GameObject.transform.position.x + GameCircle.Instance.LevelSettings.WindDirection * -1f * Speed * Time.deltaTime,
                    Clouds[i].GameObject.transform.position.y,
                    Clouds[i].GameObject.transform.position.z
                );

                // LevelArea.x is treated as the centre. Example: with x 0, width 40 and a cloud 4
                // wide, a cloud at -22.5 has its right edge at -20.5, past the left edge at -20,
                // so it moves to 22, just off the right side. The next check leaves it there,
                // since its left edge of 20 is not beyond 20.
                if (GameCircle.Instance.LevelSettings.LevelArea.x - GameCircle.Instance.LevelSettings.LevelArea.width / 2f > Clouds[i].GameObject.transform.position.x + (Clouds[i].SpriteRenderer.bounds.size.x / 2f))
                {
                    Clouds[i].GameObject.transform.position = new Vector3(
                        GameCircle.Instance.LevelSettings.LevelArea.x + GameCircle.Instance.LevelSettings.LevelArea.width / 2f + (Clouds[i].SpriteRenderer.bounds.size.x / 2f),
                        Clouds[i].GameObject.transform.position.y,
                        Clouds[i].GameObject.transform.position.z
                    );
                }
                
                if (GameCircle.Instance.LevelSettings.LevelArea.x + GameCircle.Instance.LevelSettings.LevelArea.width / 2f < Clouds[i].GameObject.transform.position.x - (Clouds[i].SpriteRenderer.bounds.size.x / 2f))
                {
                    Clouds[i].GameObject.transform.position = new Vector3(
                        GameCircle.Instance.LevelSettings.LevelArea.x - GameCircle.Instance.LevelSettings.LevelArea.width / 2f - (Clouds[i].SpriteRenderer.bounds.size.x / 2f),
                        Clouds[i].GameObject.transform.position.y,
                        Clouds[i].GameObject.transform.position.z
                    );
                }
            }
        }
    }
}
