/*
 * Shows an employee's work progress as a frame-by-frame sprite placed in the world near a
 * generator view. AssociateWith stores the generator and employee slot and positions the widget.
 * Show positions it again and fades the sprite in, Hide fades it out, and SetProgress picks a
 * frame for a 0 to 1 value. Clean clears the link, so AssociateWith must run again before Show,
 * because positioning reads the generator.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class EmployeeProgressWidgetSprite : MonoBehaviour, IEmployeeProgressWidget
    {
        public int EmployeeIndex { get; private set; }
        public Generators.GeneratorView Generator { get; private set; }

        [SerializeField] private SpriteRenderer _sprite;
        [SerializeField] private  Sprite[] _animation;
        
        public void AssociateWith(Generators.GeneratorView generator, int employeeIndex)
        {
            EmployeeIndex = employeeIndex;
            this.Generator = generator;
            SetPosition();
        }

        private void SetPosition()
        {
            // SHOOTING_GALLERY, or a generator with no widget position, places the widget over the
            // employee's own position: 10 units up for SHOOTING_GALLERY and 5 otherwise. Any other
            // generator uses its widget position, and FERRIS_WHEEL raises that by 15.
            if (Generator.GetModel().templateId == "SHOOTING_GALLERY" || Generator.GetProgressWidgetPosition() == null)
            {
                if (Generator.GetModel().templateId == "SHOOTING_GALLERY")
                {
                    this.transform.position = Generator.GetEmployeePosition(EmployeeIndex) + new Vector3(0, 10, 0);
                    // The forward push is added after the base position is set, and it follows
                    // this transform's own forward axis.
                    this.transform.position += this.transform.forward * 5;
                }
                else
                {
                    this.transform.position = Generator.GetEmployeePosition(EmployeeIndex) + new Vector3(0, 5, 0);
                    this.transform.position += this.transform.forward * 5;
                }
            }
            else
            {
                if (Generator.GetModel().templateId == "FERRIS_WHEEL")
                {
                    this.transform.position = Generator.GetProgressWidgetPosition().Value + new Vector3(0, 15, 0);
                    this.transform.position += this.transform.forward * 15;
                }
                else
                {
                    this.transform.position = Generator.GetProgressWidgetPosition().Value;
                    this.transform.position += this.transform.forward * 5;
                }
            }
        }

        public void Clean()
        {
            EmployeeIndex = -1;
            Generator = null;
        }

        public GameObject GetGameObject()
        {
            return this.gameObject;
        }

        public Sequence Hide(float duration = 0.2f)
        {
           
            // A zero duration drops alpha to 0 at once and still returns an empty sequence, so
            // callers can chain on the result either way.
            if (duration == 0)
            {
                _sprite.color = new Color(_sprite.color.r, _sprite.color.g, _sprite.color.b, 0);
                return DOTween.Sequence();
            }

            var seq = DOTween.Sequence().SetId("Gameplay");
            seq.Append(_sprite.DOFade(0, duration));
            
            return seq;
        }
        public void SetProgress(float value)
        {
            // Frames play in reverse. With 8 frames, a value of 0.3 gives floor(2.4) = 2, so frame
            // 7 - 2 = 5 is shown. A value of 1 or more clamps to 7 and shows frame 0, and a value
            // of 0 or below shows frame 7.
            int index = Mathf.FloorToInt(value * _animation.Length);
            index = _animation.Length - 1 - Mathf.Clamp(index, 0, _animation.Length - 1);
            _sprite.sprite = _animation[index];
        }

        public Sequence Show(float duration = 0.2f)
        {
            // Show repositions on every call, which reads Generator, so it needs a generator set
            // through AssociateWith.
            SetPosition();
            var seq = DOTween.Sequence().SetId("Gameplay");
            seq.Append(_sprite.DOFade(1, duration));
            
            return seq;
        }
    }
}
