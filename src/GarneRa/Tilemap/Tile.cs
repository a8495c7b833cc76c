namespace GarneRa.Tilemap
{
    using UnityEngine;
    using System;

	// A tilemap's tile.
	public class Tile : MonoBehaviour
	{
        public Int32 X { get; set; }
        public Int32 Y { get; set; }
        public Int32 Id { get; set; }

        private SpriteRenderer m_spriteRenderer;

        public void Awake()
		{
            this.m_spriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();

            if (null == this.m_spriteRenderer)
			{
                throw new ArgumentNullException(null, "sprite renderer not attached to tile object");
			}
		}

		// init a tile with its coordonates, texture.
		public void Init(Int32 _x, Int32 _y, String _atlas, Int32 _tile)
        {
            this.X                            = _x;
            this.Y                            = _y;
            this.gameObject.transform.localPosition = new Vector3(this.X * Tilemap.TILE_SIZE_UNIT_X + Tilemap.HALF_TILE_SIZE_UNIT_X,
                                                                 -this.Y * Tilemap.TILE_SIZE_UNIT_Y - Tilemap.HALF_TILE_SIZE_UNIT_Y,
                                                                  0.0f);

            this.SetSprite(_atlas, _tile);
        }

        public Boolean Load(ES2Reader _reader, String _atlas)
		{
            _reader.Read<Transform>(this.gameObject.transform);
            this.X                      = _reader.Read<Int32>();
            this.Y                      = _reader.Read<Int32>();
            this.Id                     = _reader.Read<Int32>();
            this.m_spriteRenderer.color = _reader.Read<Color>();
            this.SetSprite(_atlas, this.Id);

            return true;
		}

        public void Save(ES2Writer _writer)
		{
            _writer.Write<Transform>(this.gameObject.transform);
            _writer.Write<Int32>(this.X);
            _writer.Write<Int32>(this.Y);
            _writer.Write<Int32>(this.Id);
            _writer.Write<Color>(this.m_spriteRenderer.color);
		}

		// change tile's sprite
		public void SetSprite(String _atlas, Int32 _tile)
        {
            this.Id = _tile;
            this.m_spriteRenderer.sprite = SpriteManager.Instance.GetSprite(_atlas + "_" + _tile);
        }

        public void SetSpriteColor(Color _color)
		{
            this.m_spriteRenderer.color = _color;
		}

        public void OnDrawGizmos()
		{
#if UNITY_EDITOR
            UnityEditor.Handles.Label(this.transform.position + Vector3.up * 1.0f, string.Format("T[{0}][{1}]", this.X, this.Y));
#endif
		}

        public Sprite GetSprite()
		{
            return this.m_spriteRenderer.sprite;
		}
	}
}
