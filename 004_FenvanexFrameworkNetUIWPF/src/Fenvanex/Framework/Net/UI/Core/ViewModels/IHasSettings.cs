namespace Fenvanex.Framework.Net.UI.Core.ViewModels
{
  /// <summary>
  /// 設定を保持し、保存・読み込み機能を持つViewModelを示すインターフェース
  /// </summary>
  /// <typeparam name="TSettings">設定の型</typeparam>
  public interface IHasSettings<TSettings> where TSettings : class, new()
  {
    /// <summary>
    /// 現在の設定
    /// </summary>
    TSettings CurrentSettings { get; }

    /// <summary>
    /// 設定を保存する
    /// </summary>
    void SaveSettings();

    /// <summary>
    /// 設定を読み込む
    /// </summary>
    void LoadSettings();
  }
}
