/*
 * Positions the RectTransform children of this object one after another along a chosen direction,
 * in edit mode as well as in play. When a child's start position goes past maxExtend, the stack
 * wraps into a new line beside the previous one. The size of the container can optionally be set
 * to fit. All offsets come from small helpers that turn a scalar into a vector along the
 * direction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MicroTown
{
	[ExecuteAlways]
	public class ElementLayout : MonoBehaviour
	{
		public enum Direction
		{
			Down,
			Right,
			Up,
			Left
		}

		public enum WrapDirection
		{
			Forward,
			Backward
		}
		
		public Direction direction;
		public bool       reverseOrder;
		public float      margin;
		public float      spacing;
		public float      maxExtend;
		public WrapDirection  wrapDirection;
		public bool      autoSizeParent;
		public bool      invertAutoSizeY;

		/// <summary>
		/// The cursor begins at the margin. For every later active child it moves by the previous
		/// child's size, and then either wraps or adds spacing. Example, Down with margin 5,
		/// spacing 2, heights 10 and maxExtend 20: the first child sits at y -5 and the second at
		/// -17. For the third, -27 is past -20, so the stack wraps to x = widest width + 2 and y =
		/// -5.
		/// </summary>
		public void LateUpdate()
		{
			Vector2 position = MakeMargin();
			float maxToNextSideExtent = 0f;
			var compareableChildren = GetChildren();
			RectTransform last = null;
			foreach (RectTransform child in compareableChildren)
			{
				// Only activeSelf is checked; skipped children keep their old anchoredPosition.
				if(!child.gameObject.activeSelf) continue;
				if (last != null)
				{
					position += MakeElementShift(last.sizeDelta);
				}

				// The test uses the child's start position, not its far edge, so a child may reach
				// past maxExtend.
				if (maxExtend > 0 && OverExtended(position))
				{
					position = Wrap(position, MakeWrapAmount(maxToNextSideExtent)) + MakeMargin();
				}
				else if(last != null)
				{
					position += MakeSpacing();
				}
				child.anchoredPosition = position;
				// This maximum is never reset when a line wraps, so each wrap moves the line by
				// the widest child seen so far.
				maxToNextSideExtent = Mathf.Max(maxToNextSideExtent, SideExtent(child.sizeDelta));
				last = child;
			}
			if (last != null)
			{
				if(autoSizeParent)
				{
					var parent = GetComponent<RectTransform>();
					// The width is the last position plus the last child's width. For the height,
					// a mode subtracts twice the margin, while the inverted mode takes the
					// negative of height plus margin and then flips its sign.
					parent.sizeDelta = position + new Vector2(last.sizeDelta.x, invertAutoSizeY ? -(last.sizeDelta.y + margin) : last.sizeDelta.y - margin * 2);
					if (invertAutoSizeY)
					{
						parent.sizeDelta = new Vector2(parent.sizeDelta.x, -parent.sizeDelta.y);
					}
				}
			}
		}

		/// <summary>
		/// With reverseOrder the last sibling comes first. A child that is not a RectTransform
		/// throws in the cast.
		/// </summary>
		private List<RectTransform> GetChildren()
		{
			var children = new List<RectTransform>(transform.childCount);
			if (!reverseOrder)
			{
				for (var i = 0; i < transform.childCount; i++)
				{ 
					children.Add((RectTransform)transform.GetChild(i));
				}
			}
			else
			{
				for (var i = transform.childCount - 1; i >= 0; i--)
				{
					children.Add((RectTransform)transform.GetChild(i));
				}
			}
			return children;
		}

		private bool OverExtended(Vector2 position)
		{
			switch (this.direction)
			{
				case Direction.Down:
					return position.y < -this.maxExtend;
				case Direction.Right:
					return position.x > this.maxExtend;
				case Direction.Up:
					return position.y > this.maxExtend;
				case Direction.Left:
					return position.x < -this.maxExtend;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private float MakeWrapAmount(float amount)
		{
			// A forward wrap moves by amount plus spacing, and a backward wrap by its negative.
			return this.wrapDirection == WrapDirection.Forward ? amount + this.spacing : -(amount + this.spacing);
		}

		/// <summary>
		/// Vertical stacks wrap along x, increasing it when the amount is positive; horizontal
		/// stacks wrap along y, decreasing it. The main axis resets to 0.
		/// </summary>
		private Vector2 Wrap(Vector2 position, float amount)
		{
			switch (this.direction)
			{
				case Direction.Down:
					return new Vector2(position.x + amount, 0f);
				case Direction.Right:
					return new Vector2(0f, position.y - amount);
				case Direction.Up:
					return new Vector2(position.x + amount, 0f);
				case Direction.Left:
					return new Vector2(0f, position.y - amount);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// The cross-axis size of a child, meaning its width in vertical stacks and its height in
		/// horizontal ones.
		/// </summary>
		private float SideExtent(Vector2 size)
		{
			switch (this.direction)
			{
				case Direction.Down:
					return size.x;
				case Direction.Right:
					return size.y;
				case Direction.Up:
					return size.x;
				case Direction.Left:
					return size.y;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private Vector2 MakeElementShift(Vector2 sizeDelta)
		{
			switch (this.direction)
			{
				case Direction.Down:
					return new Vector2(0f, -sizeDelta.y);
				case Direction.Right:
					return new Vector2(sizeDelta.x, 0f);
				case Direction.Up:
					return new Vector2(0f, sizeDelta.y);
				case Direction.Left:
					return new Vector2(-sizeDelta.x, 0f);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private Vector2 MakeMargin() => MakeDirectionalDistacne(this.margin);
		private Vector2 MakeSpacing() => MakeDirectionalDistacne(this.spacing);
		
		private Vector2 MakeDirectionalDistacne(float rawDistance)
		{
			switch (this.direction)
			{
				case Direction.Down:
					return new Vector2(0, -rawDistance);
				case Direction.Right:
					return new Vector2(rawDistance, 0);
				case Direction.Up:
					return new Vector2(0, rawDistance);
				case Direction.Left:
					return new Vector2(-rawDistance, 0);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
