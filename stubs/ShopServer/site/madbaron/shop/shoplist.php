<?xml version="1.0" encoding="utf-8"?>
<shop>
  <category id="stages">
    <item>
      <name>Ghost Rain</name>
      <description>
        <text>Three stages in the rain.\nMind the ghosts!</text>
        <text>Três fases na chuva.\nCuidado com os fantasmas!</text>
        <text>Tres fases bajo la lluvia.\n¡Cuidado con los fantasmas!</text>
      </description>
      <price>0.99</price>
      <thumbnail>http://www.gamestudio.example/madbaron/shop/thumbs/ghostrain.png</thumbnail>
      <bundleurl>http://www.gamestudio.example/madbaron/shop/bundles/ghostrain</bundleurl>
      <identityWord>ghostrain</identityWord>
      <screentext>RAIN ON THE RAILS</screentext>
      <screentext>MISTY BRIDGE</screentext>
      <screentext>PHANTOM STATION</screentext>
    </item>
    <item>
      <name>Sand Storm</name>
      <description>
        <text>Three stages over the dunes.</text>
        <text>Três fases sobre as dunas.</text>
        <text>Tres fases sobre las dunas.</text>
      </description>
      <price>1.49</price>
      <thumbnail>http://www.gamestudio.example/madbaron/shop/thumbs/sandstorm.png</thumbnail>
      <bundleurl>http://www.gamestudio.example/madbaron/shop/bundles/sandstorm</bundleurl>
      <identityWord>sandstorm</identityWord>
      <screentext>DUNE RUN</screentext>
      <screentext>DRY WELLS</screentext>
      <screentext>OASIS</screentext>
    </item>
  </category>
  <category id="trains">
    <item>
      <name>Ghost Train</name>
      <description>
        <text>A train from the other side.</text>
        <text>Um trem do outro lado.</text>
        <text>Un tren del otro lado.</text>
      </description>
      <price>0.99</price>
      <thumbnail>http://www.gamestudio.example/madbaron/shop/thumbs/zombie.png</thumbnail>
      <bundleurl></bundleurl>
    </item>
  </category>
  <category id="items">
    <item>
      <name>Infinite Coal</name>
      <description>
        <text>The coal never runs out.</text>
        <text>O carvão nunca acaba.</text>
        <text>El carbón nunca se acaba.</text>
      </description>
      <price>1.99</price>
      <thumbnail>http://www.gamestudio.example/madbaron/shop/thumbs/infinitecoal.png</thumbnail>
      <bundleurl></bundleurl>
      <identityWord>infinitecoal</identityWord>
    </item>
  </category>
</shop>
