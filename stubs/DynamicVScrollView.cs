// Stand-in for Mosframe's DynamicVScrollView, a scroll view library that no registry serves: the
// children of its content are its rows, and each shown row is filled through onUpdateItem.
using UnityEngine;

namespace Mosframe
{
	public interface IDynamicScrollViewItem
	{
		void onUpdateItem(int index);
	}

	public class DynamicVScrollView : MonoBehaviour
	{
		public RectTransform content;
		int itemCount;
		int top;

		public int totalItemCount
		{
			get { return itemCount; }
			set
			{
				itemCount = value;
				Refresh();
			}
		}

		void Start()
		{
			Refresh();
		}

		public void InitPostion()
		{
			top = 0;
		}

		/// <summary>Moves the top row to the one asked, kept so the rows stay filled.</summary>
		public void SrollToCell(int row, float speed)
		{
			top = System.Math.Max(0, System.Math.Min(row, itemCount - content.childCount));
			Refresh();
		}

		/// <summary>Shows rows top .. top + children - 1; rows past totalItemCount are hidden.</summary>
		void Refresh()
		{
			for (int i = 0; i < content.childCount; i++)
			{
				GameObject row = content.GetChild(i).gameObject;
				IDynamicScrollViewItem item = row.GetComponent<IDynamicScrollViewItem>();
				if (item == null)
					continue;
				row.SetActive(top + i < itemCount);
				if (top + i < itemCount)
					item.onUpdateItem(top + i);
			}
		}
	}
}
