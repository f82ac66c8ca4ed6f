/*
 * Keeps a Selector's selection and a view-model IList in step in both directions. Setting the
 * attached Items value creates one binder per control and stores it in a private attached
 * property, so the previous binder can be unbound on the next change. Selection events copy UI
 * changes into the list, and CollectionChanged events copy list changes into the control. The
 * shared _isSyncing flag stops each direction from echoing back into the other. Multi-selection
 * works on the control's SelectedItems list; single selection uses SelectedItem.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Fenvanex.Framework.Net.UI.WPF.Behaviors
{
  /// <summary>
  /// シングル/マルチ 選択方式の違いを吸収し、VMのCollection と UI の SelectedItems の双方向同期を実現します。
  /// </summary>
  public class SelectedItemsBinder
	{
		private readonly Selector _control;     // ListBox, DataGrid, ListViewなどはこれを継承
		private readonly IList _collection;          // VMから渡される対象のリスト (List<T>, ObservableCollection<T>など)
		/// <summary>
		/// This stays null for controls that have no public SelectedItems property, and those
		/// controls are then treated as single-select.
		/// </summary>
		private readonly IList? _controlSelectedItems; // マルチ選択時の reflection キャッシュ
		/// <summary>
		/// While this is true, both event handlers return at once. Changes made during a sync raise
		/// events on the other side, and without this check those events would feed straight back.
		/// </summary>
		private bool _isSyncing = false; // 無限ループ防止ガード

    /// <param name="control">付随させるコントロール</param>
    /// <param name="collection">選択が同期されるVMのリスト</param>
		/// <summary>
		/// Attached form used by the views: Items="{Binding SelectedItems}" keeps the control's selection and
		/// the view model's list in step through one binder per control.
		/// </summary>
		public static readonly DependencyProperty ItemsProperty =
			DependencyProperty.RegisterAttached("Items", typeof(IList), typeof(SelectedItemsBinder), new PropertyMetadata(null, OnItemsChanged));
		/// <summary>
		/// Holds the active binder so OnItemsChanged can find it and call UnBind before attaching a
		/// new list.
		/// </summary>
		private static readonly DependencyProperty BinderProperty =
			DependencyProperty.RegisterAttached("Binder", typeof(SelectedItemsBinder), typeof(SelectedItemsBinder));

		public static void SetItems(DependencyObject d, IList value) => d.SetValue(ItemsProperty, value);
		public static IList GetItems(DependencyObject d) => (IList)d.GetValue(ItemsProperty);

		private static void OnItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not Selector control) return;
			(control.GetValue(BinderProperty) as SelectedItemsBinder)?.UnBind();
			// When the new value is not a list, such as null, the old binder has already been
			// unbound and no new one is created.
			if (e.NewValue is not IList list) return;
			var binder = new SelectedItemsBinder(control, list);
			control.SetValue(BinderProperty, binder);
			binder.Bind();
		}

		public SelectedItemsBinder(Selector control, IList collection)
		{
			_control = control;
			_collection = collection;

			// マルチ選択用のSelectedItemsプロパティをキャッシュしておく
			var propInfo = control.GetType().GetProperty("SelectedItems");
			// The list object is cached once. Later edits go to the same instance the control
			// itself reads.
			_controlSelectedItems = propInfo?.GetValue(control) as IList;
		}

		public void Bind()
		{
			// 1. UI -> VM への同期
			_control.SelectionChanged += Control_SelectionChanged;

			// 2. VM -> UI への同期
			if (_collection is INotifyCollectionChanged incc)
			{
				incc.CollectionChanged += Collection_CollectionChanged;
			}

			// 初回の強制同期（VM側の初期選択状態をUIに反映）
			if (_collection != null)
			{
				// The initial push goes from the view model to the UI, so the list's contents
				// replace whatever the control had selected.
				SyncVmToUi();
			}
		}

		public void UnBind()
		{
			_control.SelectionChanged -= Control_SelectionChanged;
			if (_collection is INotifyCollectionChanged incc)
			{
				incc.CollectionChanged -= Collection_CollectionChanged;
			}
		}

		// 対象のコントロール（ListBoxやDataGrid）がマルチ選択モードかどうかを判定する
		private bool IsMultiSelect()
		{
			// ListBox Multiple or Extended, or DataGrid Extended, counts as multi-select. Other
			// Selectors fall back to whether SelectedItems was found.
			if (_control is ListBox listBox)
				return listBox.SelectionMode != SelectionMode.Single;

			if (_control is DataGrid dataGrid)
				return dataGrid.SelectionMode != DataGridSelectionMode.Single;

			// リフレクションで取得できていれば、それはマルチ選択に対応したコントロール
			return _controlSelectedItems != null;
		}

		private void Control_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_isSyncing || _collection == null) return;
			_isSyncing = true;
			try
			{
				// Multi example: selecting B while A stays selected gives AddedItems [B], so the
				// list goes from [A] to [A, B]. The Contains check prevents duplicates.
				if (IsMultiSelect() && _controlSelectedItems != null)
				{
					// マルチ選択: 差分のみ更新（AddedItemsをCollectionに追加、RemovedItemsを削除）
					foreach (var item in e.AddedItems)
					{
						if (!_collection.Contains(item))
							_collection.Add(item);
					}
					foreach (var item in e.RemovedItems)
					{
						_collection.Remove(item);
					}
				}
				else
				{
					// シングル選択: Collectionを上書き
					_collection.Clear();
					// In single mode the list ends with zero or one items: zero when nothing is
					// selected, otherwise just the current SelectedItem.
					if (_control.SelectedItem != null)
					{
						_collection.Add(_control.SelectedItem);
					}
				}
			}
			finally
			{
				_isSyncing = false;
			}
		}

		private void Collection_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			if (_isSyncing) return;
			_isSyncing = true;
			try
			{
				bool isMulti = IsMultiSelect();

				switch (e.Action)
				{
					// Reset clears the whole selection, whatever the list contains afterward.
					// Replace and Move fall through the switch without changing the control.
					case NotifyCollectionChangedAction.Reset:
						// Clear() などが呼ばれた場合
						if (isMulti) _controlSelectedItems?.Clear();
						else _control.SelectedItem = null;
						break;

					case NotifyCollectionChangedAction.Add:
						if (e.NewItems != null)
						{
							// In single mode only the last added item is selected. Adding [X, Y]
							// at once selects Y.
							if (isMulti && _controlSelectedItems != null)
							{
								foreach (var item in e.NewItems)
								{
									if (!_controlSelectedItems.Contains(item))
										_controlSelectedItems.Add(item);
								}
							}
							else
							{
								// シングル選択時は単純に上書き（最後に追加されたもの）
								_control.SelectedItem = e.NewItems[e.NewItems.Count - 1];
							}
						}
						break;

					case NotifyCollectionChangedAction.Remove:
						// In single mode the selection is cleared only if the removed items
						// include the currently selected one.
						if (e.OldItems != null)
						{
							if (isMulti && _controlSelectedItems != null)
							{
								foreach (var item in e.OldItems)
									_controlSelectedItems.Remove(item);
							}
							else
							{
								// 削除されたアイテムがUIの選択アイテムだった場合のみ解除
								if (e.OldItems.Contains(_control.SelectedItem))
									_control.SelectedItem = null;
							}
						}
						break;
				}
			}
			finally
			{
				_isSyncing = false;
			}
		}

		/// <summary>
		/// VMのCollection -> UIへの強制同期（初期化や一括更新時用）
		/// </summary>
		private void SyncVmToUi()
		{
			if (_collection == null) return;
			_isSyncing = true;
			try
			{
				// Multi mode rebuilds SelectedItems from the list in list order. Single mode
				// selects the last element: a list of [A, B] selects B, and an empty list clears
				// the selection.
				if (IsMultiSelect() && _controlSelectedItems != null)
				{
					// マルチ選択: Collectionの内容でSelectedItemsを上書き
					_controlSelectedItems.Clear();
					foreach (var item in _collection)
						_controlSelectedItems.Add(item);
				}
				else
				{
					// シングル選択: 0件なら解除、1件以上なら最後の1件を選択
					_control.SelectedItem = _collection.Count > 0
						? _collection[_collection.Count - 1]
						: null;
				}
			}
			finally
			{
				_isSyncing = false;
			}
		}
	}
}
