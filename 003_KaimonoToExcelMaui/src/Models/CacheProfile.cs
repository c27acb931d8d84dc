using CommunityToolkit.Mvvm.ComponentModel;

namespace KaimonoToExcel.Maui.Models;

/// <summary>
/// キャッシュプロファイル情報（保存された複数のユーザーデータフォルダを表す）
/// </summary>
public partial class CacheProfile : ObservableObject
{
    /// <summary>
    /// キャッシュフォルダのパス
    /// </summary>
    [ObservableProperty]
    private string _directoryPath = string.Empty;

    /// <summary>
    /// キャッシュフォルダの名前（GUID形式）
    /// </summary>
    [ObservableProperty]
    private string _directoryName = string.Empty;

    /// <summary>
    /// 現在アクティブかどうか
    /// </summary>
    [ObservableProperty]
    private bool _isActive;

    /// <summary>
    /// キャッシュをクリアした日時（null=未クリア）
    /// </summary>
    [ObservableProperty]
    private DateTime? _clearedAt;

    /// <summary>
    /// キャッシュをクリアした日時（表示用文字列）
    /// </summary>
    [ObservableProperty]
    private string _clearedAtDisplay = string.Empty;

    /// <summary>
    /// ユーザー定義のキャッシュ名（デフォルトは GUID）
    /// </summary>
    [ObservableProperty]
    private string _customName = string.Empty;
}
