using UnityEngine;

// アイテム状態値 : アイテム状態遷移表 の キーパラメタ
internal enum ItemEnum {
  /// <summary>
  /// Explicit values are table keys, so changing one remaps that item.
  /// </summary>
  Gold          = 1, // 金貨
  Diamond       = 2, // ダイヤ
  Exp           = 3, // 経験値
  Charge        = 10,// じゅうでん
  PlShield      = 11,// プレイヤー強化
  SuShield      = 12,// 敵強化
  Magnet        = 13,// アイテムひきよせ
  PpBomb        = 14,// ポップコーン爆弾
  LoCharge      = 15,// 背景強化
  ShCharge      = 16,// シールド強化
  CoShield      = 17,// 金貨強化
};
