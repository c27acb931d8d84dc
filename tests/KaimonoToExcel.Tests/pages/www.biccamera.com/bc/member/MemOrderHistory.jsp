<meta charset="utf-8"><p>表示できる商品がありません</p>
